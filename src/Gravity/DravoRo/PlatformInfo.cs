/*
 * Plain device data that SetPlatformInfo in the network proxy sends whole with WriteObject.
 */
namespace Gravity.DravoRo
{
    public class PlatformInfo
    {
        public DevicePlatform devicePlatform;
        public string dataEyeID;
        public string channelID;
        /// <summary>
        /// 客户端版本号
        /// </summary>
        public string clientVersionCode;
    }
}
