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
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        class CommandsService : ICommandsWS
        {
            public string FinishedGuid;
            public StatusData FinishedStatus;

            public void MarkCommandFinished(string guid, bool failed, StatusData statusData)
            {
                FinishedGuid = guid;
                FinishedStatus = statusData;
            }

            public void MarkCommandInProgress(string guid) { }

            public Command[] GetUnprocessedCommandsAndMarkInProgress(string[] typesToGet)
            {
                return new[] { new Command { Type = typesToGet[0], GUID = "g1", Data = "<d/>", State = CommandState.InProgress, CreatedOn = new DateTime(2011, 5, 1) } };
            }
        }

        [Fact]
        public void PullsCommandsAndReportsStatusOverTheContract()
        {
            var service = new CommandsService();
            string url = "http://127.0.0.1:18321/CommandsContractTests";
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(ICommandsWS), new BasicHttpBinding(), url);
            host.Open();
            var factory = new ChannelFactory<ICommandsWS>(new BasicHttpBinding(), url);
            try
            {
                ICommandsWS client = factory.CreateChannel();
                Command[] commands = client.GetUnprocessedCommandsAndMarkInProgress(new[] { "Wipe" });
                Assert.Equal("Wipe", commands[0].Type);
                Assert.Equal(CommandState.InProgress, commands[0].State);
                Assert.Equal(new DateTime(2011, 5, 1), commands[0].CreatedOn);

                client.MarkCommandFinished("g1", false, new StatusData { ReturnedData = "r" });
                Assert.Equal("g1", service.FinishedGuid);
                Assert.Equal("r", service.FinishedStatus.ReturnedData);
                Assert.Equal("", service.FinishedStatus.LogData);
                ((IClientChannel)client).Close();
            }
            finally
            {
                factory.Abort();
                host.Abort();
            }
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
            Assert.Equal(-1, new Command().CompareTo(new Command()));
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
