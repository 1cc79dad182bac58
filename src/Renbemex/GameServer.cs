using LitJson;

namespace Evbebex.Renbemex
{
	/// <summary>
	/// A game server from the passport's list; the entries carry the same fields as the master's.
	/// </summary>
	public class GameServer : MasterGameServer
	{
		public GameServer(JsonData data) : base(data)
		{
		}

		public string gsId { get { return GS_ID; } }
		public string gsName { get { return GS_NAME; } }
	}
}
