// Stand-in for Unity's legacy networking.
namespace UnityEngine
{
	public class NetworkView : Behaviour { }
	public struct NetworkMessageInfo { }
	public struct NetworkViewID { }
	public struct NetworkPlayer { }
	public class RPC : System.Attribute { }
	public class BitStream { }
	public class HostData { }
	public enum NetworkConnectionError { }
	public enum NetworkDisconnection { }
}
