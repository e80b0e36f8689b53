/*
 * Maps numeric printer status codes to named states; 正在打印 and 打印中 share the value 4.
 */
using System.Management;

namespace DORDETEC.Common
{
    /// <summary>
    /// 打印机状态
    /// </summary>
    public enum  PrinterStatus
    {
        其他状态=1,
        未知=2,
        空闲=3,
        正在打印=4,
        预热=5,
        停止打印=6,
        打印中=4,
        离线=7
    }
}
