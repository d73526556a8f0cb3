namespace AutoScale.BLL.QUARITIX
{
    /// <summary>
    /// 与 AWS 相同
    /// </summary>
    public class B_WeighingRecord : AWS.B_WeighingRecord
    {
    }
}
