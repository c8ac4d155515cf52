// Stand-in of the Facebook Unity SDK: the answers handed to the callbacks (one plain result class for all of them).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T i_Result) where T : IResult;

	/// <summary>What every answer has: an error (null when none), whether the user cancelled, the raw JSON and its values.</summary>
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IAppInviteResult : IResult { }

	internal class StandInResult : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IAppInviteResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }

		public StandInResult(Dictionary<string, object> i_Values)
		{
			ResultDictionary = i_Values;
			RawResult = JsonConvert.SerializeObject(i_Values);
		}

		/// <summary>The answer of a dialog that the user closed.</summary>
		public static StandInResult Closed()
		{
			return new StandInResult(new Dictionary<string, object> { { "cancelled", true } }) { Cancelled = true };
		}
	}
}
