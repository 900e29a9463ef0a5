using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;
using Xunit;

namespace Tests.MasterPolicyEditorLibValues
{
    [DataContract]
    public class PolicyHolder
    {
        [DataMember] public MPEString Name { get; set; }
        [DataMember] public MPEBool Enabled { get; set; }
        [DataMember] public MPEInt Count { get; set; }
        [DataMember] public MPEEnum<colors> Color { get; set; }
    }

    public class MpeValueTests
    {
        [Fact]
        public void Wrappers_CarryValueAndSetFlag()
        {
            MPEString name = "mail";
            MPEBool enabled = true;
            MPEInt count = 5;
            MPEEnum<colors> color = colors.green;
            Assert.False(name.Utilized || enabled.Utilized || count.Utilized || color.Utilized);

            MPEString setName = new MPEString("mail") { Utilized = true };
            Assert.True(name == "mail" && setName == "mail");
            Assert.False(name == setName);
            Assert.False(new MPEBool(true) { Utilized = true } == enabled);
            Assert.True(enabled == true);
            Assert.False(new MPEInt(5) { Utilized = true } == count);
            Assert.True(count == 5);
            Assert.False(new MPEEnum<colors>(colors.green) { Utilized = true } == color);
            Assert.True(color == colors.green);

            string plain = setName;
            int number = count;
            colors c = color;
            Assert.Equal("mail", plain);
            Assert.Equal(5, number);
            Assert.Equal(colors.green, c);
        }

        [Fact]
        public void Wrappers_SurviveDataContractSerialization()
        {
            PolicyHolder holder = new PolicyHolder
            {
                Name = new MPEString("vpn") { Utilized = true },
                Enabled = new MPEBool(true) { Utilized = true },
                Count = 7,
                Color = new MPEEnum<colors>(colors.blue) { Utilized = true }
            };
            DataContractSerializer serializer = new DataContractSerializer(typeof(PolicyHolder));
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, holder);
            stream.Position = 0;

            PolicyHolder copy = (PolicyHolder)serializer.ReadObject(stream);
            Assert.True(copy.Name == holder.Name);
            Assert.True(copy.Enabled == holder.Enabled);
            Assert.True(copy.Count == holder.Count);
            Assert.False(copy.Count.Utilized);
            Assert.True(copy.Color == holder.Color);
        }

        [Fact]
        public void MPEEnum_RejectsNonEnum()
        {
            Assert.Throws<ArgumentException>(() => new MPEEnum<int>(3));
        }

        [Fact]
        public void MPEInt_OrdersByNumber_EqualsAlsoByFlag()
        {
            MPEInt setFive = new MPEInt(5) { Utilized = true };
            MPEInt five = 5;
            Assert.Equal(0, setFive.CompareTo(five));
            Assert.Equal(-1, ((MPEInt)3).CompareTo((object)(MPEInt)7));
            Assert.Equal(1, five.CompareTo((object)null));
            Assert.False(setFive.Equals(five));
            Assert.False(five.Equals((object)5));
            Assert.Throws<ArgumentException>(() => five.CompareTo((object)5));
        }

        [Fact]
        public void MPEBool_CompareTo_UsesFlagAndValue()
        {
            MPEBool setFalse = new MPEBool(false) { Utilized = true };
            Assert.Equal(0, setFalse.CompareTo(new MPEBool(setFalse)));
            Assert.Equal(-1, setFalse.CompareTo((object)new MPEBool(false)));
            Assert.Equal(1, new MPEBool(true).CompareTo(setFalse));
            Assert.Equal(1, setFalse.CompareTo((object)null));
            Assert.Throws<ArgumentException>(() => setFalse.CompareTo((object)false));
            Assert.Throws<InvalidOperationException>(() => setFalse == (bool?)null);
        }

        [Fact]
        public void EqualWrappers_FindEachOtherInHashSets_AndCompareBothWays()
        {
            Assert.True(new HashSet<MPEInt> { new MPEInt(5) { Utilized = true } }.Contains(new MPEInt(5) { Utilized = true }));
            Assert.True(new HashSet<MPEString> { "vpn" }.Contains("vpn"));
            Assert.True(new HashSet<MPEBool> { true }.Contains(true));
            Assert.True(new HashSet<MPEEnum<colors>> { colors.blue }.Contains(colors.blue));

            Assert.True(new MPEInt(5) { Utilized = true } != (MPEInt)5);
            Assert.Equal(1, new MPEBool(false).CompareTo(new MPEBool(false) { Utilized = true }));
            Assert.False(new MPEString("a").Equals((object)null));
            Assert.Equal(0, new MPEString().CompareTo(new MPEString()));
        }

        [Fact]
        public void MPEString_OrdersByText_ThenSetBeforeUnset()
        {
            MPEString setA = new MPEString("a") { Utilized = true };
            MPEString a = "a";
            Assert.Equal(-1, setA.CompareTo(a));
            Assert.Equal(1, a.CompareTo(setA));
            Assert.Equal(-1, a.CompareTo((MPEString)"b"));
            Assert.Equal(1, setA.CompareTo(new MPEString()));
            Assert.Equal(0, setA.CompareTo((object)a));
            Assert.True(new MPEString().Equals((object)new MPEString()));
            Assert.True(setA.Equals((object)new MPEString(setA)));
        }
    }
}
