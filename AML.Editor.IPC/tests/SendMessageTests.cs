/*
 * Checks that a command turned to text by ToString and read back by Create keeps its type and
 * argument.
 */
using Xunit;

namespace AML.Editor.IPC.Tests
{
	public class SendMessageTests
	{
		[Fact]
		public void CommandReadsBackWithItsType()
		{
			var sent = new SendMessage(EditorComandEnum.SelectByIdCommand, "42");
			var read = SendMessage.Create(sent.ToString());
			Assert.Equal(EditorComandEnum.SelectByIdCommand, read.Command.CommandType);
			Assert.Equal("42", read.Command.Arguments);
		}
	}
}
