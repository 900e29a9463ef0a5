/*
 * Carries an on-demand command: a type and a subtype, the target device's UDID, and the token,
 * magic string and unlock token that go with it. It has only string properties and constructors,
 * and nothing here parses or checks the values.
 */
using System;


namespace Selmelin.CommandClassLibrary
{
    public class DemandCommand
    {
        /// <summary>
        /// command type
        /// </summary>
        public String CommandType { get; set; }

        /// <summary>
        /// command subtype
        /// </summary>
        public String CommandSubType { get; set; }

        /// <summary>
        /// device udid
        /// </summary>
        public String UDID { get; set; }

        /// <summary>
        /// c2dm unlock token
        /// </summary>
        public String UnlockToken { get; set; }

        /// <summary>
        /// json web token
        /// </summary>
        public String Token { get; set; }

        /// <summary>
        /// Json web magic string
        /// </summary>
        public String Magic { get; set; }

        /// <summary>
        /// Demand Command Construct
        /// </summary>
        public DemandCommand()
        { }

        /// <summary>
        /// demand command construct
        /// </summary>
        /// <param name="udid"></param>
        /// <param name="token"></param>
        /// <param name="magic"></param>
        /// <param name="commandtType"></param>
        /// <param name="commandsubtype"></param>
        public DemandCommand(String udid, String token, String magic, String commandtType, String commandsubtype)
            : this(udid, token, magic, "", commandtType, commandsubtype)
        { }

        /// <summary>
        /// Demand Command Construct
        /// </summary>
        /// <param name="udid"></param>
        /// <param name="token"></param>
        /// <param name="magic"></param>
        /// <param name="unlocktoken"></param>
        /// <param name="commandtType"></param>
        /// <param name="commandsubtype"></param>
        public DemandCommand(String udid, String token, String magic, String unlocktoken, String commandtType, String commandsubtype)
        {
            // Both constructors that take arguments end here. The five-argument one passes an
            // empty string for the unlock token, so a command built that way has an UnlockToken of
            // "" rather than null. The parameterless constructor leaves it null.
            this.UDID = udid;
            this.Token = token;
            this.Magic = magic;
            // In the six-argument form the unlock token comes between magic and command type.
            // Every parameter is a string, so arguments given in the wrong order still compile and
            // land in the wrong properties.
            this.UnlockToken = unlocktoken;
            this.CommandType = commandtType;
            this.CommandSubType = commandsubtype;
        }
    }
}
