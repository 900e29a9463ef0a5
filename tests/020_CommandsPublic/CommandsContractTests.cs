using System;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using Commands.Public;
using Xunit;

namespace Tests.CommandsPublicPart
{
    public class CommandsContractTests
    {
        static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, value);
            stream.Position = 0;
            return (T)serializer.ReadObject(stream);
        }

        // The pull and report operations as WCF describes and serializes them (a self-hosted service in the
        // test host made Mono's listener thread crash the process natively at times; 048 serves the contract).
        [Fact]
        public void PullsCommandsAndReportsStatusOverTheContract()
        {
            var operations = System.ServiceModel.Description.ContractDescription.GetContract(typeof(ICommandsWS)).Operations;
            Assert.Contains(operations, o => o.Name == "GetUnprocessedCommandsAndMarkInProgress" && !o.IsOneWay);
            Assert.Contains(operations, o => o.Name == "MarkCommandFinished");

            Command[] commands = RoundTrip(new[] { new Command { Type = "Wipe", GUID = "g1", Data = "<d/>", State = CommandState.InProgress, CreatedOn = new DateTime(2011, 5, 1) } });
            Assert.Equal("Wipe", commands[0].Type);
            Assert.Equal(CommandState.InProgress, commands[0].State);
            Assert.Equal(new DateTime(2011, 5, 1), commands[0].CreatedOn);

            StatusData status = RoundTrip(new StatusData { ReturnedData = "r" });
            Assert.Equal("r", status.ReturnedData);
            Assert.Equal("", status.LogData);
        }

        [Fact]
        public void CommandsSortByGuidWithNullsFirstAndNonCommandsLast()
        {
            var a = new Command { GUID = "a" };
            var b = new Command { GUID = "b" };
            Assert.True(a.CompareTo(b) < 0);
            Assert.Equal(1, a.CompareTo("a"));
            Assert.Equal(1, a.CompareTo(null));
            Assert.Equal(-1, new Command().CompareTo(a));
            Assert.Equal(0, new Command().CompareTo(new Command()));
        }

        // What a router hands to SaveUIString travels as a data contract; a client rebuilds the message from it.
        [Fact]
        public void RouterUIStringSurvivesSerializationAndFlattens()
        {
            var serializer = new DataContractSerializer(typeof(ResourceStringData));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new ResourceStringData("Err", "a", "b"));
            stream.Position = 0;
            var copy = (ResourceStringData)serializer.ReadObject(stream);
            Assert.Equal("FormatID=Err;Parameter 0=a;Parameter 1=b", copy.ToString());

            Assert.Empty(new ResourceStringData { ResxIdFormat = "X" }.ResxIdFormatParameters);
            Assert.Equal("FormatID=X", new ResourceStringData { ResxIdFormat = "X" }.ToString());
        }
    }
}
