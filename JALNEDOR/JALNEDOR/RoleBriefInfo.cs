/*
 * Plain data records for roles. RoleBriefInfo holds a role's identity, connection details,
 * placement, level, GM level and its create, login and logout times. RoleInfoMain and RoleSNS each
 * pair a role id with a single string payload.
 */
using System;

namespace JALNEDOR
{
    public class RoleBriefInfo
    {
        public long Id { get; set; }
        public string UID { get; set; }
        public string UserName { get; set; }
        public string IP { get; set; }
        public string DeviceId { get; set; }
        public string OS { get; set; }                  //Operating system
        public RoleStatus Statue { get; set; }
        public int RoleIndex { get; set; }

        public string Name { get; set; }
        public string CountryCode { get; set; }
        public string SceneId { get; set; }
        public string Position { get; set; }
        public int Level { get; set; }
        public string Icon { get; set; }
        public string Avatar { get; set; }
        public string ExtendInfo { get; set; }

        public DateTime CreateTime { get; set; }
        public DateTime LoginTime { get; set; }
        public DateTime LogOutTime { get; set; }

        public int GMLevel { get; set; }

        /// <summary>
        /// Prints only the id, uid, name, country code, GM level and the three times. IP, device,
        /// scene and the other fields are left out of the text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("id={0},uid={1} Name = {2} Country={3} GM={4}, CT={5}, LIT={6}, LOT={7}",
                this.Id, this.UID, this.Name, this.CountryCode, this.GMLevel, 
                this.CreateTime, this.LoginTime, this.LogOutTime);
        }
    }

    public class RoleInfoMain
    {
        public long RoleId { get; set; }

    	public string Info { get; set; }
    }

    public class RoleSNS
    {
    	public long RoleId { get; set; }

    	public string Info { get; set; }
    }
}
