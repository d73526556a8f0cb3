namespace AutoScale.BLL.QUARITIX
{
    /// <summary>
    /// 与 AWS 相同
    /// </summary>
    public class B_Alarm : AWS.B_Alarm
    {
    }
}
