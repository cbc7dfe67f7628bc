using Newtonsoft.Json;

namespace AML.Editor.IPC
{
	//This class is only to provice deserialization support
	//it is initialized in the reciving Editor
	/// <summary>
	/// The Message that is sent back from the Editor
	/// </summary>
	public class ResponseMessage
	{
		[JsonProperty]
		public EditorCommand Command { get; internal set; }
		[JsonProperty]
		public bool Success { get; internal set; }
		[JsonProperty]
		public string ErrorMessage { get; internal set; }
		public override string ToString()
		{
			return JsonConvert.SerializeObject(this);
		}

		/// <summary>
		/// For a failed reply with ErrorMessage "not found", this returns "Error: not found".
		/// </summary>
		public string Result
		{
			get
			{
				if (Success)
				{
					return "Success";
				}
				else
				{
					return "Error: " + ErrorMessage;
				}
			}
		}

		/// <summary>
		/// Returns null for the JSON literal null, and throws on malformed input.
		/// </summary>
		internal static ResponseMessage Create(string jsonString)
		{
			return JsonConvert.DeserializeObject<ResponseMessage>(jsonString);
		}
	}
}
