namespace AutoScale.BLL.QUARITIX
{
    /// <summary>
    /// 与 AWS 相同
    /// </summary>
    public class B_MaterialBarcode : AWS.B_MaterialBarcode
    {
    }
}
