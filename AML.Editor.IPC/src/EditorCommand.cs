/*
 * Defines what the host sends to the editor: a command kind, a command that pairs a kind with an
 * argument string, and a SendMessage that carries a command or a note and travels as one JSON
 * line.
 */
namespace AML.Editor.IPC
{
	/// <summary>
	/// Json.NET writes enum values as numbers by default, so these explicit values are what crosses
	/// the pipe.
	/// </summary>
	public enum EditorComandEnum
	{
		ExpandByPathCommand= 0,
		ExpandByIDCommand = 1,
		SelectByPathCommand = 2,
		SelectByIdCommand = 3,
		OpenDocumentCommand = 4,
		SetActiveHierarchyCommand= 5,
		LoadChangedFilesAlways = 6
	}

	public class EditorCommand
	{
		public EditorCommand(EditorComandEnum commandType, string arguments)
		{
			CommandType = commandType;
			Arguments = arguments;
		}

		public EditorComandEnum CommandType { get; }
		public string Arguments { get; }

		public override string ToString()
		{
			// Readable form only, such as "SelectByIdCommand: 42"; the wire format is JSON.
			return string.Format("{0}: {1}", CommandType, Arguments);
		}


	}

	/// <summary>
	/// The Message that is sent to the Editor
	/// </summary>
	public class SendMessage
	{
		public SendMessage(EditorComandEnum commandType, string argument)
		{
			Command = new EditorCommand(commandType, argument);
		}

		public SendMessage()
		{
		}

		public EditorCommand Command { get; set; }

		public override string ToString()
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(this);
		}

		public string Note { get; set; }

		internal static SendMessage Create(string jsonString)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<SendMessage>(jsonString);
		}
	}
}
