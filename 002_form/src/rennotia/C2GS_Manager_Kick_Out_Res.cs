/*
 * Contract holding a single integer error code under protobuf field 1.
 */
namespace rennotia
{
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract(Name="C2GS_Manager_Kick_Out_Res")]
    public class C2GS_Manager_Kick_Out_Res
    {
        private int _errorCode;

        /// <summary>
        /// Because the field is required, a code of 0 is still written, so the receiver always sees
        /// tag 1 in the body.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="errorCode", DataFormat=DataFormat.TwosComplement)]
        public int errorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                this._errorCode = value;
            }
        }
    }
}
