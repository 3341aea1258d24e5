/*
 * Holds the exception type for database errors and the settings a connection needs.
 * xDBConnectionInfo stores those settings, decides whether a SQLite database lives in memory, and
 * turns them into the connection string given to the driver.
 */
using System;

namespace AlsaVik
{
	/// <summary>
	/// DB 예외
	/// </summary>
	public class xDBException : Exception
	{
		public xDBException()
			: base(xDebug.CallFunctionPos(2))
		{
		}

		/// <summary>
		/// The message is the text from xDebug.CallFunctionPos(2), then '|', then Message; the
		/// parameterless constructor uses that text alone.
		/// </summary>
		public xDBException(string Message)
			: base(xDebug.CallFunctionPos(2) + '|' + Message)
		{
		}

		public xDBException(string Message, Exception InnerException)
			: base(xDebug.CallFunctionPos(2) + '|' + Message, InnerException)
		{
		}
	}

	/// <summary>
	/// DB 연결 정보
	/// </summary>
	public class xDBConnectionInfo
	{
		public xDBConnection.eType Type;                // DB 종류 (SQLITE, MSSQL, ORCLE, MYSQL)
		public xDBConnection.eStorage Storage;          // 파일이나 메모리 방식인지
		public string Address;                          // 주소
		public int Port;                                // 포트
		public string DBName;                           // DB 이름
		public string UserID;                           // 아이디
		public string UserPW;                           // 암호

		public xDBConnectionInfo(xDBConnection.eType Type, string Address, int Port, string DBName, string UserID, string UserPW)
		{
			this.Type = Type;
			this.Address = Address;
			this.Port = Port;
			this.DBName = DBName;
			this.UserID = UserID;
			this.UserPW = UserPW;
			// Only SQLite with a null DBName counts as Memory; every other case, including other
			// types with a null name, counts as File.
			this.Storage = Type == xDBConnection.eType.SQLite && DBName == null ? xDBConnection.eStorage.Memory : xDBConnection.eStorage.File;
		}

		// 연결 문자열 만들기
		public string GetConnectionString()
		{
			if (Type == xDBConnection.eType.SQLite)
			{
				if (DBName == null)
				{
					return string.Format("URI=file::memory:,version=3,UTF8Encoding=True");
				}
				else
				{
					return string.Format("URI=file:{0},Version=3,UTF8Encoding=True", DBName);
				}
			}
			else
			{
				// ConnectionTimeout is read from the static field on each call, so changing it
				// affects only strings built afterwards.
				return string.Format("Server={0};Port={1};Database={2};User ID={3};Password={4};Connection Timeout={5};Pooling=false", Address, Port, DBName, UserID, UserPW, xDBConnection.ConnectionTimeout);
			}
		}
	}
}
