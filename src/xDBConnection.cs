using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace AlsaVik
{
	/// <summary>
	/// DB 연결 클래스
	/// </summary>
	public class xDBConnection : xObject, IDisposable
	{
		/// <summary>
		/// DB 접속 시 시간 제한
		/// </summary>
		public static int ConnectionTimeout = 30;

		/// <summary>
		/// DB 연결 정보
		/// </summary>
		public xDBConnectionInfo ConnectionInfo { get; private set; }

		/// <summary>
		/// DB 명령
		/// </summary>
		public DbCommand Command { get; private set; }

		/// <summary>
		/// DB 연결
		/// </summary>
		public DbConnection Connection { get; private set; }

		/// <summary>
		/// DB 읽기
		/// </summary>
		IDataReader Reader { get; set; }

		/// <summary>
		/// 접속 시간
		/// </summary>
		public double AccessTime { get; private set; }

		// base64 문자열 여부
		public static bool UseBase64String { get; private set; }

		/// <summary>
		/// 저장 방법
		/// </summary>
		public enum eStorage
		{
			File,
			Memory,
		}

		/// <summary>
		/// DB 종류
		/// </summary>
		public enum eType
		{
			NULL,
			SQLite,
			MySQL,
			MSSQL,
			Oracle,
		}

		/// <summary>
		/// DB 종류 문자열 파싱
		/// </summary>
		/// <param name="Type"></param>
		/// <returns></returns>
		public static eType ParseType(string Type)
		{
			// Matching ignores case. Any name not listed here maps to NULL, which Connect treats
			// like SQLite through its default branch. A null Type throws.
			switch (Type.ToLower())
			{
				case "sqlite":
					return eType.SQLite;
				case "mysql":
					return eType.MySQL;
				case "mssql":
					return eType.MSSQL;
				case "oracle":
					return eType.Oracle;
				default:
					return eType.NULL;
			}
		}

		/// <summary>
		/// 생성
		/// </summary>
		public xDBConnection(xDBConnectionInfo ConnectionInfo)
		{
			// This only stores the settings. Nothing is opened until Connect runs.
			this.ConnectionInfo = ConnectionInfo;
		}

		/// <summary>
		/// 소멸
		/// </summary>
		~xDBConnection()
		{
			// Close can be called more than once, because it nulls Command and Connection after
			// releasing them.
			Close();
		}

		/// <summary>
		/// 자원 해제
		/// </summary>
		public void Dispose()
		{
			Close();
		}

		// Windows 1252 코드 페이지로 사용하기
		static void UseCodePage1252()
		{
		}

		/// <summary>
		/// 접속하기
		/// xDBException
		/// </summary>
		/// <returns></returns>
		public bool Connect()
		{
			// Every Query, NonQuery and procedure call starts with Connect, so the early returns
			// below keep an already usable connection instead of reopening it.
			try
			{
				// 잘못된 연결 정보
				if (ConnectionInfo == null) return false;

				// 메모리 DB는 제거되면 안 된다.
				if (ConnectionInfo.Storage == eStorage.Memory && Opened) return true;

				// 최근에 처리됐는 지 의심
				if (xTime.Now() - AccessTime < 5 && Opened) return true;

				// 연결 문자열을 얻는다.
				string ConnectionString = ConnectionInfo.GetConnectionString();

				// DB 종류에 따라 접속하기
				switch (ConnectionInfo.Type)
				{
					// MSSQL, MySQL and Oracle always throw here. The catch logs the error, closes
					// and rethrows, so only SQLite or an unrecognised type can get past this
					// switch.
					case eType.MSSQL:
						{
							throw new Exception("MS-SQL is disabled.");
						}
						break;
					case eType.MySQL:
						{
							throw new Exception("MySQL is disabled.");
						}
						break;
					case eType.Oracle:
						{
							throw new Exception("Oracle is disabled.");
						}
						break;
					// NULL from ParseType falls through with SQLite.
					case eType.SQLite:
					default:
						{
							// A connection still open after 5 s is kept as it is.
							if (Connection == null) Connection = new SqliteConnection(ConnectionString);
							if (!Opened) Connection.Open();
						}
						break;
				}
				// base64 인코딩 여부 결정
				UseBase64String = (ConnectionInfo.Type == eType.SQLite);

				// 접속 시간
				AccessTime = xTime.Now();
				// This returns the live state rather than true, so a connection that did not reach
				// Open reports false without throwing. AccessTime is set above, so later calls
				// within 5 units of xTime.Now that still find it open skip the reconnect.
				return Opened;
			}
			catch (Exception e)
			{
				// 에러 표시
				Error(e.Message);
				// Close runs before the rethrow so a half-opened connection and any reader are
				// released.
				Close();
				throw e;
			}
		}

		/// <summary>
		/// 접속되었는 지 판단
		/// </summary>
		public bool Opened
		{
			get
			{
				// Opened and Closed are not complements. Connecting, Executing, Fetching and
				// Broken states make both false.
				return Connection != null && Connection.State == ConnectionState.Open;
			}
		}

		/// <summary>
		/// 접속이 닫혔는 지 판단
		/// </summary>
		public bool Closed
		{
			get
			{
				return Connection == null || Connection.State == ConnectionState.Closed;
			}
		}

		/// <summary>
		/// 질의 실행 (SELECT)
		/// </summary>
		/// <param name="SQLCommand"></param>
		/// <returns></returns>
		public bool Query(string SQLCommand)
		{
			try
			{
				// DB 연결
				if (!Connect()) return false;

				// DB 읽기 중지
				CloseQuery();

				// base64 인코딩 처리 여부
				if (UseBase64String)
				{
					// Only quoted literals are rewritten. This must run before CommandText is set,
					// and ReadColumn decodes the stored strings again.
					SQLCommand = Base64Query(SQLCommand);
				}

				// DB 명령 생성
				Command = Connection.CreateCommand();
				Command.CommandText = SQLCommand;

				// DB 질의 실행
				Reader = Command.ExecuteReader();

				// The reader stays open on success. The caller walks it with ReadNext and ends it
				// with CloseQuery, which the next Query or NonQuery also calls.
				return true;
			}
			catch(Exception e)
			{
				Error(e);
				CloseQuery();
				return false;
			}

		}

		/// <summary>
		/// 질의 실행 (INSERT, DELETE, UPDATE)
		/// </summary>
		/// <param name="SQLCommand"></param>
		/// <returns></returns>
		public bool NonQuery(string SQLCommand)
		{
			try
			{
				// DB 연결
				if (!Connect()) return false;

				// DB 읽기 중지
				CloseQuery();

				// base64 인코딩 처리 여부
				if (UseBase64String)
				{
					SQLCommand = Base64Query(SQLCommand);
				}

				// DB 명령 생성
				Command = Connection.CreateCommand();
				// NonQuery leaves no reader behind, because it closes the command right after
				// execution.
				Command.CommandType = CommandType.Text;
				Command.CommandText = SQLCommand;

				// DB 질의 실행
				Command.ExecuteNonQuery();

				// DB 읽기 종료
				CloseQuery();

				return true;
			}
			catch (Exception e)
			{
				Error(e);
				CloseQuery();
				return false;
			}
		}

		/// <summary>
		/// 유니코드 스트링을 바이트 배열을 거쳐 base64 인코딩
		/// </summary>
		/// <param name="Value"></param>
		/// <returns></returns>
		string UnicodeToBase64(string Value)
		{
			// UTF-8 first, then Base64, so any Unicode text is stored as plain ASCII with no
			// quotes. For example "hi" becomes "aGk=".
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(Value));
		}

		/// <summary>
		/// base64 인코딩인 스트링을 바이트 배열을 거쳐 유니코드로 변환
		/// </summary>
		/// <param name="Value"></param>
		/// <returns></returns>
		string Base64ToUnicode(string Value)
		{
			// This throws FormatException when the stored text is not valid Base64, for example a
			// string written without this encoding.
			return Encoding.UTF8.GetString(Convert.FromBase64String(Value));
		}

		// SQLite에 입력하기 전 문자열 형식으로 변환
		string Base64Query(string Value)
		{
			// Text outside quotes is copied unchanged. Each quoted literal is unescaped ('' to ')
			// and re-quoted as Base64. For example 'O''Neil' becomes 'TydOZWls'. Base64 never
			// contains a quote, so no re-escaping is needed. A query with no quote is returned as
			// is.
			if (Value.Contains("'"))
			{
				bool InLiteral = false;
				StringBuilder SB = new StringBuilder();
				StringBuilder Literal = new StringBuilder();
				for (int i = 0; i < Value.Length; i++)
				{
					char c = Value[i];
					if (!InLiteral)
					{
						if (c == '\'')
						{
							InLiteral = true;
							Literal.Length = 0;
						}
						else
						{
							SB.Append(c);
						}
					}
					else if (c == '\'')
					{
						// A doubled quote inside a literal is one quote character and does not end
						// the literal.
						if (i + 1 < Value.Length && Value[i + 1] == '\'')
						{
							// 문자열 안의 '' 는 ' 하나
							Literal.Append('\'');
							i++;
						}
						else
						{
							SB.AppendFormat("'{0}'", UnicodeToBase64(Literal.ToString()));
							InLiteral = false;
						}
					}
					else
					{
						Literal.Append(c);
					}
				}
				// A literal still open at the end of the text is encoded and closed, just like a
				// terminated one.
				if (InLiteral)
				{
					SB.AppendFormat("'{0}'", UnicodeToBase64(Literal.ToString()));
				}
				Value = SB.ToString();
			}
			return Value;
		}

		// 프로시져 질의 시작
		public void QueryProcedureStart(string SQLCommand)
		{
			// DB 읽기 중지
			CloseQuery();

			// DB 명령 생성
			Command = Connection.CreateCommand();
			// Parameters from AddInputParameter and AddOutputParameter attach to this Command and
			// QueryProcedureEnd executes it. Any Query, NonQuery or CloseQuery in between disposes
			// it. Connection must already be open, since this does not call Connect.
			Command.CommandType = CommandType.StoredProcedure;
			Command.CommandText = SQLCommand;
		}

		// 프로시져 질의 파라메터 입력
		public void AddInputParameter(string name, object value, object type, int size)
		{
			DbParameter Parameter;
			// For MSSQL, MySQL and Oracle this throws before anything is added to the command.
			switch (ConnectionInfo.Type)
			{
				case eType.MSSQL:
					{
						throw new Exception("MS-SQL is disabled.");
					}
					break;
				case eType.MySQL:
					{
						throw new Exception("MySQL is disabled.");
					}
					break;
				case eType.Oracle:
					{
						throw new Exception("Oracle is disabled.");
					}
					break;
				case eType.SQLite:
				default:
					{
						Parameter = null;
					}
					break;
			}
			Parameter.Value = value;
			Parameter.Size = size;
			Parameter.Direction = ParameterDirection.Input;
			Command.Parameters.Add(Parameter);
		}

		// 프로시져 질의 파라메터 출력
		public void AddOutputParameter(string name, object type, int size)
		{
			DbParameter Parameter;
			switch (ConnectionInfo.Type)
			{
				case eType.MSSQL:
					{
						throw new Exception("MS-SQL is disabled.");
					}
					break;
				case eType.MySQL:
					{
						throw new Exception("MySQL is disabled.");
					}
					break;
				case eType.Oracle:
					{
						throw new Exception("Oracle is disabled.");
					}
					break;
				case eType.SQLite:
				default:
					{
						Parameter = null;
					}
					break;
			}
			Parameter.Size = size;
			Parameter.Direction = ParameterDirection.Output;
			Command.Parameters.Add(Parameter);
		}

		/// <summary>
		/// 프로시져 질의 시작
		/// </summary>
		/// <returns></returns>
		public bool QueryProcedureEnd()
		{
			try
			{
				// DB 연결
				if (!Connect()) return false;

				// DB 질의 실행
				Command.ExecuteNonQuery();

				// DB 읽기 종료
				CloseQuery();

				return true;
			}
			catch (Exception e)
			{
				Error(e);
				CloseQuery();
				return false;
			}

		}

		/// <summary>
		/// 작성
		/// </summary>
		/// <param name="SelectQuery"></param>
		/// <returns></returns>
		public DbDataAdapter CreateAdapter(string SelectQuery)
		{
			// DB 연결
			if (!Connect()) return null;

			// Connect sits outside the try, so its exception reaches the caller. Later failures
			// are logged, the connection is closed, and null is returned.
			try
			{
				DbDataAdapter Adapter;
				DbCommand SelectCommand = Connection.CreateCommand();
				SelectCommand.CommandType = CommandType.Text;
				SelectCommand.CommandText = SelectQuery;

				// DB 종류에 따라 작성하기
				switch (ConnectionInfo.Type)
				{
					case eType.MSSQL:
						{
							throw new Exception("MS-SQL is disabled.");
						}
						break;
					case eType.MySQL:
						{
							throw new Exception("MySQL is disabled.");
						}
						break;
					case eType.Oracle:
						{
							throw new Exception("Oracle is disabled.");
						}
						break;
					case eType.SQLite:
					default:
						{
							Adapter = null;
							DbCommandBuilder Builder = null;

							// DB 종류에 따라 작성하기
							switch (ConnectionInfo.Type)
							{
								case eType.MSSQL:
									{
										throw new Exception("MS-SQL is disabled.");
									}
									break;
								case eType.MySQL:
									{
										throw new Exception("MySQL is disabled.");
									}
									break;
								case eType.Oracle:
									{
										throw new Exception("Oracle is disabled.");
									}
									break;
								case eType.SQLite:
								default:
									{
										Adapter = new SqliteDataAdapter((SqliteCommand)SelectCommand);
										Builder = new SqliteCommandBuilder((SqliteDataAdapter)Adapter);
									}
									break;
							}

							// 생성
							Adapter.InsertCommand = Builder.GetInsertCommand();
							Adapter.DeleteCommand = Builder.GetDeleteCommand();
							Adapter.UpdateCommand = Builder.GetUpdateCommand();
							return Adapter;
						}
						break;
				}
			}
			catch (Exception e)
			{
				Error(e);
				Close();
				return null;
			}
		}

		/// <summary>
		/// 테이블 업데이트
		/// </summary>
		/// <param name="table"></param>
		/// <param name="adapter"></param>
		/// <returns></returns>
		public bool UpdateTable(DataTable table, DbDataAdapter adapter)
		{
			// 변경사항만 추출
			DataTable dt = table.GetChanges(DataRowState.Added | DataRowState.Deleted | DataRowState.Modified);
			// GetChanges returns null when no row is added, deleted or modified. That counts as
			// success, and no transaction is opened.
			if (dt == null) return true;

			// 트랜잭션 생성
			DbTransaction dbt = Connection.BeginTransaction();

			try
			{
				// In ADO.NET, every command run on a connection with a pending transaction must
				// carry that transaction.
				adapter.InsertCommand.Transaction = dbt;
				adapter.DeleteCommand.Transaction = dbt;
				adapter.UpdateCommand.Transaction = dbt;

				// 업데이트
				adapter.Update(dt);

				// 저장
				dbt.Commit();
			}
			catch (Exception e)
			{
				// On failure, the rows in table keep their pending states, so the same changes can
				// be sent again.
				dbt.Rollback();
				Error(e);
				return false;
			}
			// dt is a copy, so the original table is marked unchanged only after the commit has
			// succeeded.
			table.AcceptChanges();
			return true;
		}

		/// <summary>
		/// 질의 읽기 중지
		/// </summary>
		/// <returns></returns>
		public void CloseQuery()
		{
			// The reader is closed before its command is disposed. Both are nulled so repeated
			// calls do nothing.
			if(Reader != null)
			{
				Reader.Close();
				Reader = null;
			}

			if (Command != null)
			{
				Command.Dispose();
				Command = null;
			}
		}

		/// <summary>
		/// 중지
		/// </summary>
		/// <returns></returns>
		public void Close()
		{
			CloseQuery();
			if (Connection != null)
			{
				// The connection is nulled, so the next Connect must build a new one. Opened
				// becomes false.
				Connection.Close();
				Connection.Dispose();
				Connection = null;
			}
		}

		/// <summary>
		/// 열 초기화
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="dm"></param>
		/// <returns></returns>
		object ReadColumn(string Column)
		{
			// Lookup is by column name. UseBase64String is static and set by the most recent
			// Connect, so it is shared by every connection.
			object Value = Reader[Column];
			if((Value is string) && UseBase64String)
			{
				Value = Base64ToUnicode((string)Value);
			}
			return Value;
		}

		/// <summary>
		/// 데이터 행 초기화
		/// </summary>
		/// <param name="dr"></param>
		/// <param name="dm"></param>
		/// <returns></returns>
		public xDataObject ReadColumn(string Column, object DefaultValue)
		{
			// DefaultValue only supplies the target type. A null default throws.
			return xDataObject.CreateDataObject(DefaultValue.GetType(), ReadColumn(Column), false);
		}

		/// <summary>
		/// 첫번째 값을 문자열로 가져오기
		/// </summary>
		/// <returns></returns>
		public string ReadColumnString(string Column)
		{
			object Value = ReadColumn(Column);
			if(Value is string)
			{
				return (string)Value;
			}
			else
			{
				try
				{
					// Convert.ToString turns DBNull into an empty string and null into null.
					return Convert.ToString(Value);
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 부울으로 가져오기
		/// </summary>
		/// <returns></returns>
		public bool ReadColumnBool(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is bool)
			{
				return (bool)Value;
			}
			else
			{
				try
				{
					// Numbers convert by nonzero test. Strings must read "True" or "False", so "1"
					// fails and gives false.
					return Convert.ToBoolean(Value);
				}
				catch
				{
					return false;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 정수 1바이트으로 가져오기
		/// </summary>
		/// <returns></returns>
		public sbyte ReadColumnSByte(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is sbyte)
			{
				return (sbyte)Value;
			}
			else
			{
				try
				{
					return Convert.ToSByte(Value);
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 부호 없는 정수 1바이트으로 가져오기
		/// </summary>
		/// <returns></returns>
		public byte ReadColumnByte(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is byte)
			{
				return (byte)Value;
			}
			else
			{
				try
				{
					// Every ReadColumn* falls back to its type's zero when conversion fails. For
					// example 300 here overflows a byte and returns 0. DBNull also ends in the
					// catch.
					return Convert.ToByte(Value);
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 정수 2바이트으로 가져오기
		/// </summary>
		/// <returns></returns>
		public short ReadColumnShort(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is short)
			{
				return (short)Value;
			}
			else
			{
				try
				{
					return Convert.ToInt16(Value);
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 부호 없는 정수 2바이트으로 가져오기
		/// </summary>
		/// <returns></returns>
		public ushort ReadColumnUShort(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is ushort)
			{
				return (ushort)Value;
			}
			else
			{
				try
				{
					return Convert.ToUInt16(Value);
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 정수 4바이트으로 가져오기
		/// </summary>
		/// <returns></returns>
		public int ReadColumnInt(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is int)
			{
				return (int)Value;
			}
			else
			{
				try
				{
					return Convert.ToInt32(Value);
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 부호 없는 정수 4바이트으로 가져오기
		/// </summary>
		/// <returns></returns>
		public uint ReadColumnUInt(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is uint)
			{
				return (uint)Value;
			}
			else
			{
				try
				{
					return Convert.ToUInt32(Value);
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 정수 8바이트으로 가져오기
		/// </summary>
		/// <returns></returns>
		public long ReadColumnLong(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is long)
			{
				return (long)Value;
			}
			else
			{
				try
				{
					return Convert.ToInt64(Value);
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 부호 없는 정수 8바이트으로 가져오기
		/// </summary>
		/// <returns></returns>
		public ulong ReadColumnULong(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is ulong)
			{
				return (ulong)Value;
			}
			else
			{
				try
				{
					return Convert.ToUInt64(Value);
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 부동소수점 4바이트으로 가져오기
		/// </summary>
		/// <returns></returns>
		public float ReadColumnFloat(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is float)
			{
				return (float)Value;
			}
			else
			{
				try
				{
					return Convert.ToSingle(Value);
				}
				catch
				{
					return 0.0f;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 부동소수점 8바이트으로 가져오기
		/// </summary>
		/// <returns></returns>
		public double ReadColumnDouble(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is double)
			{
				return (double)Value;
			}
			else
			{
				try
				{
					return Convert.ToDouble(Value);
				}
				catch
				{
					return 0.0;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 부동소수점 16바이트으로 가져오기
		/// </summary>
		/// <returns></returns>
		public decimal ReadColumnDecimal(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is decimal)
			{
				return (decimal)Value;
			}
			else
			{
				try
				{
					return Convert.ToDecimal(Value);
				}
				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// 첫번째 값을 날짜/시간으로 가져오기
		/// </summary>
		/// <returns></returns>
		public DateTime ReadColumnDateTime(string Column)
		{
			object Value = ReadColumn(Column);
			if (Value is DateTime)
			{
				return (DateTime)Value;
			}
			else
			{
				try
				{
					return Convert.ToDateTime(Value);
				}
				catch
				{
					// A failed conversion gives DateTime.MinValue.
					return new DateTime();
				}
			}
		}

		/// <summary>
		/// 행 출력할 때 다음으로 넘어가기
		/// </summary>
		/// <returns></returns>
		public bool ReadNext()
		{
			// This requires a successful Query first, because Reader is null otherwise.
			return Reader.Read();
		}

		/// <summary>
		/// 행 개수 얻기
		/// </summary>
		/// <returns></returns>
		public int FieldCount()
		{
			// This is the number of columns in the current result, not a row count.
			return Reader.FieldCount;
		}

		/// <summary>
		/// 열 생성 DB 이름 구하기
		/// 버전이 바뀔 때 바꿔준다.
		/// </summary>
		/// <param name="Data"></param>
		/// <returns></returns>
		public string DBType(xDataObject Data)
		{
			// Unsigned kinds share the signed column of the same width. For example xDataUInt and
			// xDataInt both become INT.
			switch (ConnectionInfo.Type)
			{
				case eType.MySQL:
					{
						if (Data is xDataBool)
						{
							return "TINYINT(1)";
						}
						else if (Data is xDataSByte)
						{
							return "TINYINT";
						}
						else if (Data is xDataByte)
						{
							return "TINYINT";
						}
						else if (Data is xDataShort)
						{
							return "SMALLINT";
						}
						else if (Data is xDataUShort)
						{
							return "SMALLINT";
						}
						else if (Data is xDataInt)
						{
							return "INT";
						}
						else if (Data is xDataUInt)
						{
							return "INT";
						}
						else if (Data is xDataLong)
						{
							return "BIGINT";
						}
						else if (Data is xDataULong)
						{
							return "BIGINT";
						}
						else if (Data is xDataFloat)
						{
							return "FLOAT";
						}
						else if (Data is xDataDouble)
						{
							return "DOUBLE";
						}
						else if (Data is xDataDateTime)
						{
							return "DATETIME";
						}
						else if (Data is xDataString)
						{
							return string.Format("VARCHAR({0})", Data.GetDBLength());
						}
						else if (Data is xDataDecimal)
						{
							return string.Format("DECIMAL({0})", Data.GetDBLength());
						}
					}
					break;
				case eType.SQLite:
					{
						if (Data is xDataBool)
						{
							return "TINYINT(1)";
						}
						else if (Data is xDataSByte)
						{
							return "TINYINT";
						}
						else if (Data is xDataByte)
						{
							return "TINYINT";
						}
						else if (Data is xDataShort)
						{
							return "SMALLINT";
						}
						else if (Data is xDataUShort)
						{
							return "SMALLINT";
						}
						else if (Data is xDataInt)
						{
							return "INT";
						}
						else if (Data is xDataUInt)
						{
							return "INT";
						}
						else if (Data is xDataLong)
						{
							return "BIGINT";
						}
						else if (Data is xDataULong)
						{
							return "BIGINT";
						}
						else if (Data is xDataFloat)
						{
							return "FLOAT";
						}
						else if (Data is xDataDouble)
						{
							return "DOUBLE";
						}
						else if (Data is xDataDateTime)
						{
							// Stored as base64 text (Base64Query), which the provider cannot read
							// back from a DATETIME column.
							return "TEXT";
						}
						else if (Data is xDataString)
						{
							// SQLite strings use TEXT and ignore GetDBLength.
							return "TEXT";
						}
						else if (Data is xDataDecimal)
						{
							return string.Format("DECIMAL({0})", Data.GetDBLength());
						}
					}
					break;
				default:
					{
						if (Data is xDataBool)
						{
							return "TINYINT(1)";
						}
						else if (Data is xDataSByte)
						{
							return "TINYINT";
						}
						else if (Data is xDataByte)
						{
							return "TINYINT";
						}
						else if (Data is xDataShort)
						{
							return "SMALLINT";
						}
						else if (Data is xDataUShort)
						{
							return "SMALLINT";
						}
						else if (Data is xDataInt)
						{
							return "INT";
						}
						else if (Data is xDataUInt)
						{
							return "INT";
						}
						else if (Data is xDataLong)
						{
							return "BIGINT";
						}
						else if (Data is xDataULong)
						{
							return "BIGINT";
						}
						else if (Data is xDataFloat)
						{
							return "FLOAT";
						}
						else if (Data is xDataDouble)
						{
							return "DOUBLE";
						}
						else if (Data is xDataDateTime)
						{
							return "DATETIME";
						}
						else if (Data is xDataString)
						{
							return string.Format("VARCHAR({0})", Data.GetDBLength());
						}
						else if (Data is xDataDecimal)
						{
							return string.Format("DECIMAL({0})", Data.GetDBLength());
						}
					}
					break;
			}
			// This returns null for a data kind not listed above.
			return null;
		}

		/// <summary>
		/// 로그
		/// </summary>
		public override void Log(params object[] values)
		{
			xDebug.Log(string.Format("{0} > {1}", xTime.GmtNowToString(), xObject.ValueToString(values)));
		}

		/// <summary>
		/// 로그 출력
		/// </summary>
		public override void Print(params object[] values)
		{
			xConsole.WriteColor(string.Format("{0} > {1}", xTime.GmtNowToString(), ValueToString(values)), ConsoleColor.White, ConsoleColor.Black);
		}

		/// <summary>
		/// 로그 경고 출력
		/// </summary>
		public override void Warning(params object[] values)
		{
			xConsole.WriteColor(string.Format("{0} > {1}", xTime.GmtNowToString(), ValueToString(values)), ConsoleColor.DarkYellow, ConsoleColor.Black);
		}

		/// <summary>
		/// 로그 메시지 박스 출력
		/// </summary>
		public override void Error(params object[] values)
		{
			// The thread id is zero-padded to five digits. For example, thread 42 prints 00042.
			xConsole.WriteColor(string.Format("{0}|{1}|{2} > {3}", xTime.GmtNowToString(), Thread.CurrentThread.ManagedThreadId.ToString("d05"), xDebug.CallFunctionPos(2), ValueToString(values)), ConsoleColor.Red, ConsoleColor.Black);
		}

		/// <summary>
		/// 예제
		/// </summary>
		public static void ReadSample()
		{
			xDBConnection Connection = new xDBConnection(new xDBConnectionInfo(eType.MySQL, "192.168.0.31", 3306, "dungeon", "root", "PASSWORD_PLACEHOLDER"));
			if (Connection.Connect())
			{
				if (Connection.Query("SELECT * FROM user_account"))
				{
					while (Connection.ReadNext())
					{
						ulong id = (ulong)Connection.ReadColumn("id", 0);
						string name = (string)Connection.ReadColumn("name", "");
						Connection.Print(id, name);
					}
					Connection.CloseQuery();
				}

				Connection.NonQuery("INSERT INTO user_account (id,name) VALUES (10,'test')");

				Connection.Close();
			}
		}
	}
}
