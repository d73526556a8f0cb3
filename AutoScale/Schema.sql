-- AutoScale database of one site: the start script creates App_Data/AutoScale.db from this file.
-- The API writes Parts, MaterialBarcode, Formula and WorkOrder; the weighing machine writes
-- WeighingRecord, AlarmLog and ProcessData. Times are text, yyyy-MM-dd HH:mm:ss.
CREATE TABLE Parts (
    Corp TEXT NOT NULL,
    MachineID INTEGER NOT NULL,
    PartNo TEXT NOT NULL,
    PartName TEXT,
    PartClass TEXT,
    UnitBarcodeWeight REAL,
    UnitBagWeight REAL,
    Units TEXT,
    UsefulLife INTEGER,
    PRIMARY KEY (Corp, MachineID, PartNo)
);

CREATE TABLE MaterialBarcode (
    Corp TEXT NOT NULL,
    MachineID INTEGER NOT NULL,
    Barcode TEXT NOT NULL,
    MaterialNo TEXT,
    UnitBarcodeWeight REAL,
    ExpDate TEXT,
    LotNo TEXT,
    PRIMARY KEY (Corp, MachineID, Barcode)
);

CREATE TABLE Formula (
    Corp TEXT NOT NULL,
    MachineID INTEGER NOT NULL,
    FormulaCode TEXT NOT NULL,
    FormulaName TEXT,
    FormulaEntrys TEXT,
    PRIMARY KEY (Corp, MachineID, FormulaCode)
);

CREATE TABLE WorkOrder (
    Corp TEXT NOT NULL,
    MachineID INTEGER NOT NULL,
    WorkOrderNo TEXT NOT NULL,
    ProductNo TEXT,
    FormDate TEXT,
    OrderBatchNum INTEGER,
    LineNo TEXT,
    OrderState INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (Corp, MachineID, WorkOrderNo)
);

CREATE TABLE WeighingRecord (
    Corp TEXT NOT NULL,
    MachineID INTEGER NOT NULL,
    WorkOrderNo TEXT,
    FormulaCode TEXT,
    Batch INTEGER,
    MaterialNo TEXT,
    Barcode TEXT,
    SetWeight REAL,
    ActualWeight REAL,
    WeighTime TEXT
);

CREATE TABLE AlarmLog (
    Corp TEXT NOT NULL,
    MachineID INTEGER NOT NULL,
    AlarmGroup TEXT,
    AlarmCode TEXT,
    AlarmText TEXT,
    AlarmTime TEXT
);

CREATE TABLE ProcessData (
    Corp TEXT NOT NULL,
    MachineID INTEGER NOT NULL,
    WorkOrderNo TEXT,
    Batch INTEGER,
    ParamName TEXT,
    ParamValue TEXT,
    RecordTime TEXT
);
