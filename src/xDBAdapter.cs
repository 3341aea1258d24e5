using System;
using System.Text;

namespace AlsaVik
{
	/// <summary>
	/// DB 어댑터
	/// </summary>
	public class xDBAdapter<T> : xObject
	{
		/// <summary>
		/// DB 테이블
		/// </summary>
		public xDataTable<T> Table { get; private set; }

		/// <summary>
		/// 마지막으로 쿼리 했던 문자열
		/// </summary>
		public string SelectQuery { get; protected set; }

		// 생성자
		public xDBAdapter(xDataTable<T> Table)
		{
			this.Table = Table;
			SelectQuery = null;
		}

		/// <summary>
		/// 질의를 만든다 (열 만들기)
		/// </summary>
		/// <param name="xDBConnection Connection"></param>
		/// <param name="xDataRow Row"></param>
		/// <returns></returns>
		public StringBuilder MakeQueryCreateColumns(xDBConnection Connection, StringBuilder SB, xDataRow Row)
		{
			// Only columns holding a non-null value in Row are listed. The primary key clause goes
			// inside the same parentheses. For example: CREATE TABLE IF NOT EXISTS `t` (`id` INT
			// AUTO_INCREMENT,`name` TEXT, PRIMARY KEY(`id`)). SQLite numbers an auto-increment key
			// only when it is declared exactly INTEGER, so there it is written `id` INTEGER.
			SB.Append(" (");			// (

			// 행에 저장된 열만 추가
			int InsertCount = 0;
			StringBuilder PrimaryKeyString = new StringBuilder();
			foreach (xDataColumn DataColumn in Table.Columns.Values)
			{
				xDataObject Data = Row[DataColumn.Name];
				if (Data != null)
				{
					if (InsertCount > 0) SB.Append(',');
					SB.Append('`');
					SB.Append(DataColumn.Name);
					SB.Append("` ");
					SB.Append(DataColumn.AutoIncrement && Connection.ConnectionInfo.Type == xDBConnection.eType.SQLite ? "INTEGER" : Connection.DBType(Data));

					// 자동 증가
					if (DataColumn.AutoIncrement && Connection.ConnectionInfo.Type != xDBConnection.eType.SQLite)
					{
						SB.Append(" AUTO_INCREMENT");
					}

					// 기본 키 추가
					if (Table.PrimaryKey.ContainsKey(DataColumn.Name))
					{
						if (PrimaryKeyString.Length == 0) PrimaryKeyString.Append(", PRIMARY KEY(");
						else PrimaryKeyString.Append(',');
						PrimaryKeyString.Append('`');
						PrimaryKeyString.Append(DataColumn.Name);
						PrimaryKeyString.Append('`');
					}
					InsertCount++;
				}
			}
			if (PrimaryKeyString.Length > 0)
			{
				PrimaryKeyString.Append(')');
				SB.Append(PrimaryKeyString);
			}

			SB.Append(')');				// )

			// This returns null when no column was written, and the caller then drops the
			// statement. SB has already been appended to either way.
			return InsertCount > 0 ? SB : null;
		}

		/// <summary>
		/// 질의 값 넣기
		/// </summary>
		/// <param name="SB"></param>
		/// <param name="Value"></param>
		/// <returns></returns>
		public StringBuilder MakeQueryValue(StringBuilder SB, object Value)
		{
			// A null Value throws here. Strings are quoted with ' doubled, which Base64Query
			// undoes before encoding on SQLite.
			if(Value.GetType() == typeof(string))
			{
				SB.Append('\'');
				SB.Append(((string)Value).Replace("'", "''"));		// 바이트 배열로 바꿨다가 base64 문자열로 바꾸는 방식
				SB.Append('\'');
			}
			else if (Value.GetType() == typeof(bool))
			{
				// Booleans are written as 1 or 0 to match the TINYINT(1) column.
				SB.Append((bool)Value ? 1 : 0);
			}
			else if (Value.GetType() == typeof(DateTime))
			{
				SB.Append('\'');
				SB.Append(xTime.TimeToString((DateTime)Value));
				SB.Append('\'');
			}
			else
			{
				// Other values are written in the invariant culture, so decimals and floats keep a
				// '.' separator whatever the current culture.
				SB.Append(Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture));
			}
			return SB;
		}

		/// <summary>
		/// 질의를 만든다 (WHERE)
		/// </summary>
		/// <param name="xDataRow Row"></param>
		/// <returns></returns>
		public StringBuilder MakeQueryWhere(StringBuilder SB, xDataRow Row)
		{
			// The condition uses only the table's primary key columns, joined by AND. The row must
			// hold a value for each of them.
			int j = 0;
			SB.Append(" WHERE ");	// WHERE 

			// 오직 행의 기본키로만 선택합니다.
			foreach (xDataColumn PrimaryColumn in Table.PrimaryKey.Values)
			{
				// 처음이 아니면 AND 추가
				if (j > 0) SB.Append(" AND ");

				SB.Append('`');
				SB.Append(PrimaryColumn.Name);
				SB.Append("`=");
				MakeQueryValue(SB, Row[PrimaryColumn.Name].Value);
				j++;
			}
			return SB;
		}

		/// <summary>
		/// 질의를 만든다 (SET)
		/// </summary>
		/// <param name="xDataRow Row"></param>
		/// <returns></returns>
		public StringBuilder MakeQuerySet(StringBuilder SB, xDataRow Row)
		{
			SB.Append(" SET ");		// SET

			// 행에 수정한 열만 추가
			int ModifyCount = 0;
			foreach (xDataColumn DataColumn in Table.Columns.Values)
			{
				// AutoIncrement columns never appear in SET or INSERT lists, so the database
				// assigns them.
				if (!DataColumn.AutoIncrement)
				{
					xDataObject Data = Row[DataColumn.Name];
					// Only values flagged Modify are written. This returns null when none are, and
					// the update is then skipped.
					if (Data != null && Data.Modify)
					{
						if (ModifyCount > 0) SB.Append(',');
						SB.Append('`');
						SB.Append(DataColumn.Name);
						SB.Append("`=");
						MakeQueryValue(SB, Data.Value);
						ModifyCount++;
					}
				}
			}

			return ModifyCount > 0 ? SB : null;
		}

		/// <summary>
		/// 질의를 만든다 (열)
		/// </summary>
		/// <param name="xDataRow Row"></param>
		/// <returns></returns>
		public StringBuilder MakeQueryInsertColumns(StringBuilder SB, xDataRow Row)
		{
			SB.Append(" (");		// (

			// 행에 수정한 열만 추가
			int InsertCount = 0;
			foreach (xDataColumn DataColumn in Table.Columns.Values)
			{
				if (!DataColumn.AutoIncrement)
				{
					xDataObject Data = Row[DataColumn.Name];
					if (Data != null && Data.Modify)
					{
						if (InsertCount > 0) SB.Append(',');
						SB.Append('`');
						SB.Append(DataColumn.Name);
						SB.Append('`');
						InsertCount++;
					}
				}
			}

			SB.Append(')');			// )

			return InsertCount > 0 ? SB : null;
		}

		/// <summary>
		/// 질의를 만든다 (값)
		/// </summary>
		/// <param name="xDataRow Row"></param>
		/// <returns></returns>
		public StringBuilder MakeQueryValues(StringBuilder SB, xDataRow Row)
		{
			SB.Append(" VALUES (");		// (

			// 행에 수정한 열만 추가
			int InsertCount = 0;
			// This must use the same order and filter as MakeQueryInsertColumns so each value
			// lines up with its column.
			foreach (xDataColumn DataColumn in Table.Columns.Values)
			{
				if (!DataColumn.AutoIncrement)
				{
					xDataObject Data = Row[DataColumn.Name];
					if (Data != null && Data.Modify)
					{
						if (InsertCount > 0) SB.Append(',');
						MakeQueryValue(SB, Data.Value);
						InsertCount++;
					}
				}
			}

			SB.Append(')');			// )

			return InsertCount > 0 ? SB : null;
		}

		/// <summary>
		/// 질의를 만든다 (CREATE)
		/// </summary>
		/// <param name="xDataRow Row"></param>
		/// <returns></returns>
		public string MakeQueryCreate(xDBConnection Connection, xDataRow Row)
		{
			StringBuilder SB = new StringBuilder();
			SB.Append("CREATE TABLE IF NOT EXISTS `");
			SB.Append(Table.Name);
			SB.Append('`');

			if (MakeQueryCreateColumns(Connection, SB, Row) == null) return null;

			return SB.ToString();
		}

		/// <summary>
		/// 질의를 만든다 (SELECT)
		/// </summary>
		/// <param name="xDataRow Row"></param>
		/// <returns></returns>
		public string MakeQuerySelect(xDataRow Row, string Where = null)
		{
			StringBuilder SB = new StringBuilder();
			SB.Append("SELECT * FROM `");
			SB.Append(Table.Name);
			SB.Append('`');

			// Where text is appended verbatim after WHERE.
			if (Where == null)
			{
				//선택하려는 행에 조건을 건다.
				if (MakeQueryWhere(SB, Row) == null) return null;
			}
			else
			{
				//수동 완성
				SB.Append(" WHERE ");
				SB.Append(Where);
			}

			return SB.ToString();
		}

		/// <summary>
		/// 질의를 만든다 (UPDATE)
		/// </summary>
		/// <param name="xDataRow Row"></param>
		/// <returns></returns>
		public string MakeQueryUpdate(xDataRow Row)
		{
			StringBuilder SB = new StringBuilder();
			SB.Append("UPDATE `");
			SB.Append(Table.Name);
			SB.Append('`');

			// 업데이트 쿼리
			if (MakeQuerySet(SB, Row) == null) return null;

			//선택하려는 행에 조건을 건다.
			if (MakeQueryWhere(SB, Row) == null) return null;

			return SB.ToString();
		}

		/// <summary>
		/// 질의를 만든다 (INSERT)
		/// </summary>
		/// <param name="xDataRow Row"></param>
		/// <returns></returns>
		public string MakeQueryInsert(xDataRow Row)
		{
			StringBuilder SB = new StringBuilder();
			SB.Append("INSERT INTO `");
			SB.Append(Table.Name);
			SB.Append('`');

			if (MakeQueryInsertColumns(SB, Row) == null) return null;
			// The result is not checked, because the column list above already proved at least one
			// value exists.
			MakeQueryValues(SB, Row);

			return SB.ToString();
		}

		/// <summary>
		/// 질의를 만든다 (DELETE)
		/// </summary>
		/// <param name="xDataRow Row"></param>
		/// <returns></returns>
		public string MakeQueryDelete(xDataRow Row)
		{
			StringBuilder SB = new StringBuilder();
			SB.Append("DELETE FROM `");
			SB.Append(Table.Name);
			SB.Append('`');

			//선택하려는 행에 조건을 건다.
			if (MakeQueryWhere(SB, Row) == null) return null;

			return SB.ToString();
		}

		/// <summary>
		/// 선택
		/// xDBException
		/// </summary>
		/// <param name="Connection"></param>
		/// <param name="Query"></param>
		/// <returns></returns>
		public bool Select(xDBConnection Connection, string Query, bool Reload)
		{
			if(Reload)
			{
				// 모든 행을 제거합니다.
				Table.RemoveDataAll();
			}

			int PK = 0;
			if(!Connection.Query(Query))
			{
				return false;
			}
			// 가져오기
			try
			{
				while (Connection.ReadNext())
				{
					// PK 구하기
					StringBuilder SB = new StringBuilder();
					// Key values join with '.' in PrimaryKey order. For example keys 7 and "a"
					// give "7.a", which is the row's key in Table.
					PK = 0;
					foreach (xDataColumn dc in Table.PrimaryKey.Values)
					{
						if (PK > 0) SB.Append('.');
						SB.Append(Connection.ReadColumn(dc.Name, dc.DefaultValue).ToString());
						PK++;
					}
					string PKStr = SB.ToString();

					T DataRow = Table.InsertRow(PKStr);
					xDataRow DataRowBase = (xDataRow)(object)DataRow;

					// 다 읽었으므로 수정되지 않은 상태이다.
					DataRowBase.State = xDataRow.eState.Select;

					// 행 초기화
					foreach (xDataColumn dc in Table.Columns.Values)
					{
						// Columns are filled after State is set to Select, so the loaded row
						// counts as unmodified.
						DataRowBase[dc.Name] = Connection.ReadColumn(dc.Name, dc.DefaultValue);
					}
				}
				// SelectQuery is kept only after a full read, and Insert reuses it to reload.
				SelectQuery = Query;
			}
			catch (Exception e)
			{
				// A partly loaded table is discarded, so no half-read rows remain.
				Table.RemoveDataAll();
				Error(e.Message);
				return false;
			}
			finally
			{
				// The reader is released on every path, including success and exceptions.
				Connection.CloseQuery();
			}
			return true;
		}


		/// <summary>
		/// 수정된 열을 저장한다.
		/// xDBException
		/// </summary>
		/// <param name="Connection"></param>
		/// <returns></returns>
		public bool Update(xDBConnection Connection)
		{
			bool Success = true;
			for (int i = 0; i < Table.Rows.Keys.Length; i++)
			{
				xDataRow Row = (xDataRow)(object)Table.Rows.Values[i];
				switch (Row.State)
				{
					case xDataRow.eState.Update:
						{
							string SQLQuery = MakeQueryUpdate(Row);
							if (SQLQuery != null)
							{
								if (Connection.NonQuery(SQLQuery))
								{
									// Modify flags are cleared only after the database accepted
									// the update. Row.State itself is left as it is.
									DataModify(Row, false);
								}
								else
								{
									Success = false;
								}
							}
						}
						break;
				}
			}
			return Success;
		}

		/// <summary>
		/// 모든 데이터를 생성한다.
		/// xDBException
		/// </summary>
		/// <param name="Connection"></param>
		/// <returns></returns>
		public bool Insert(xDBConnection Connection)
		{
			bool IsChange = false, Success = true;
			for (int i = 0; i < Table.Rows.Keys.Length; i++)
			{
				xDataRow Row = (xDataRow)(object)Table.Rows.Values[i];
				switch (Row.State)
				{
					case xDataRow.eState.Insert:
						{
							string SQLQuery = MakeQueryInsert(Row);
							if (SQLQuery != null)
							{
								if (Connection.NonQuery(SQLQuery))
								{
									// The row is marked Select so a later Insert call does not
									// send it again.
									Row.State = xDataRow.eState.Select;
									IsChange = true;
								}
								else
								{
									Success = false;
								}
							}
						}
						break;
				}
			}
			// Reload clears the table before reading, so it waits while a row still holds an
			// update, a delete or an insert that has not reached the database.
			for (int i = 0; i < Table.Rows.Keys.Length && IsChange; i++)
			{
				xDataRow Row = (xDataRow)(object)Table.Rows.Values[i];
				if (Row.State == xDataRow.eState.Insert || Row.State == xDataRow.eState.Delete) IsChange = false;
				else if (Row.State == xDataRow.eState.Update) foreach (xDataObject DO in Row.Values) if (DO.Modify) IsChange = false;
			}
			if (IsChange && SelectQuery != null)
			{
				IsChange = false;
				// Reload clears the table before reading, so values the database assigned, such as
				// auto-increment keys, come back in.
				Select(Connection, SelectQuery, true);
			}
			return Success;
		}

		/// <summary>
		/// 저장한다
		/// xDBException
		/// </summary>
		/// <param name="Connection"></param>
		/// <param name="Row"></param>
		/// <returns></returns>
		public bool Insert(xDBConnection Connection, xDataRow Row)
		{
			string SQLQuery = MakeQueryInsert(Row);
			if (SQLQuery != null)
			{
				if (Connection.NonQuery(SQLQuery))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 삭제할 열은 DB로부터 삭제합니다.
		/// xDBException
		/// </summary>
		/// <param name="Connection"></param>
		/// <returns></returns>
		public bool Delete(xDBConnection Connection)
		{
			bool Success = true;
			for (int i = 0; i < Table.Rows.Keys.Length; i++)
			{
				xDataRow Row = (xDataRow)(object)Table.Rows.Values[i];
				switch (Row.State)
				{
					case xDataRow.eState.Delete:
						{
							string SQLQuery = MakeQueryDelete(Row);
							if (SQLQuery != null)
							{
								if (Connection.NonQuery(SQLQuery))
								{
									Table.Rows.Remove(Table.GetPrimaryKey(Row));
									// Removing the row shifts the next one into index i, so the
									// index steps back.
									i--;
								}
								else
								{
									Success = false;
								}
							}
						}
						break;
				}
			}
			return Success;
		}

		/// <summary>
		/// 모든 데이터의 수정 상태 조정
		/// </summary>
		/// <param name="Row"></param>
		/// <param name="Modify"></param>
		/// <returns></returns>
		public void DataModify(xDataRow Row, bool Modify)
		{
			foreach (xDataObject DO in Row.Values)
			{
				DO.Modify = Modify;
			}
		}

		/// <summary>
		/// 모든 데이터의 수정 상태 조정
		/// </summary>
		/// <param name="Modify"></param>
		public void DataModifyAll(bool Modify)
		{
			for (int i = 0; i < Table.Rows.Keys.Length; i++)
			{
				DataModify((xDataRow)(object)Table.Rows.Values[i], Modify);
			}
		}

		/// <summary>
		/// 테이블 생성
		/// xDBException
		/// </summary>
		/// <param name="Connection"></param>
		/// <returns></returns>
		public bool CreateTable(xDBConnection Connection)
		{
			// T needs a public parameterless constructor. The blank row's non-null values decide
			// which columns are created.
			T Instance = (T)Activator.CreateInstance(typeof(T));
			xDataRow DataRow = (xDataRow)(object)Instance;
			DataRow.State = xDataRow.eState.Select;
			string SQLQuery = MakeQueryCreate(Connection, DataRow);
			if (SQLQuery != null)
			{
				if (Connection.NonQuery(SQLQuery))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 테이블을 드랍한다
		/// xDBException
		/// </summary>
		/// <param name="Connection"></param>
		/// <returns></returns>
		public bool DropTable(xDBConnection Connection)
		{
			// The table name is placed between backticks exactly as stored.
			return Connection.NonQuery(string.Format("DROP TABLE IF EXISTS `{0}`", Table.Name));
		}
	}
}
