using System.IO;
using System.Runtime.Serialization.Json;


namespace syvinor.Network
{
    /// <summary>
    /// 通讯回调接口
    /// </summary>
    public interface INetCallBack
    {
        /// <summary>
        /// 通讯回调函数
        /// </summary>
        /// <param name="stream">返回的流</param>
        /// <param name="id">请求的id</param>
        void ProgressCallBack(Stream stream, int id);

        /// <summary>
        /// 失败回调函数
        /// </summary>
        /// <param name="data">失败返回数据类</param>
        /// <param name="id">请求的id</param>
        /// <returns>返回有没有错误消息，如果返回true，请求方不在回调error</returns>
        bool ProgressCallBackFail(JosnCallBackData data, int id);
    }
}
