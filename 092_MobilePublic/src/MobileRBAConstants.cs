/*
 * Numeric permission and rights codes for the mobility component.
 */
using System.DirectoryServices;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Mobile.Public
{
    public class MobileRBAConstants
    {
        /// <summary>
        /// Mobility 组件权限枚举值
        /// </summary>
        public enum Permissions
        {
            /// <summary>
            /// The later members count up from 200: Wipe is 201, RemovePartnership 202,
            /// SetConnectionPolicy 203.
            /// </summary>
            Mobility = 200,     //访问 Mobility 配置
            Wipe,               //擦除
            RemovePartnership,  //删除
            SetConnectionPolicy //设置EX服务器上连接策略
        }

        /// <summary>
        /// Mobility 组件权限RBA权限枚举值
        /// </summary>
        public enum Rights
        {
            /// <summary>
            /// Starts at 0, so View is 0 and Administrator is 4.
            /// </summary>
            View,
            Edit,
            Deploy,
            EditPublic,
            Administrator
        }
    }
}
