namespace AlsaVik
{
	public class xUnityNetwork
	{
		public enum eErrorCode
		{
			/// <summary>
			/// Success is 1 and failures are zero or negative, so result &gt; 0 means success.
			/// </summary>
			Success				= 1,					//성공
			UnknownError		= 0,					//알수없는 오류
			VersionError		= -1,					//버젼차이
			TimeOver			= -2,					//유효시간 초과
			SystemDown			= -3,					//점검중
			ShutDown			= -4,					//점검발표		
			Logout				= -5,					//연결종료
			LowAccess			= -6,					//인증시간 하락오류
			Disconnected		= -7,					//인터넷이 끊어짐
			DelayOauth			= -25,					//재시도 오류 5초 딜레이
			ParamError			= -1000,				//개인정보 오류
			WWW_ErrorReqFaild	= -1001,				//전송 실패
			WWW_ReceiveRetryOverError = -1002,		//재시도 초과
			WWW_PacketProcessing = -1003,			//응답 처리중
		}
		
		public 	static 	string 	ClientVersion  		= "1.0.0.0";
		public 	static 	string  ServerURL			= "http://gameserver.example/game/";
		public	static	string  ServerURI			= "server/GameServer.php";
		public 	static 	string 	AppIV				= "<APP_IV>";
		public 	static 	string 	AppKey 				= "<APP_KEY>";
		public 	static 	string 	PingMessage			= "Ping Test";		
		/// <summary>
		/// Limits for requests queued and retried against the server.
		/// </summary>
		public 	static  int		MaxRequestingPacketCount = 100;
		public	static	int		MaxRequestRetryCount	 = 5;
	}
}
