using System.IO.Ports;

namespace DORDETEC.Common
{
    /// <summary>
    /// 奇偶位校验类型
    /// </summary>
    public enum ParityType
    {
        None = 0,//无
        Odd = 1,//奇
        Even = 2,//偶
        Mark = 3,//标记
        Space = 4//空
    }
    /// <summary>
    /// 停止位类型
    /// </summary>
    public enum StopBitsType
    {
        One = 0,//1位
        OnePointFive = 1,//1.5位
        Two = 2//2位
    }
}
