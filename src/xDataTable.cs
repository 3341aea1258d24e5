using System;
using System.Text;

namespace AlsaVik
{
    /// <summary>
    /// xDataTable 데이터 관리    
    /// </summary>
    /// <typeparam name="T">xDataRow를 상속한 클래스</typeparam>
    public class xDataTable<T> : xSchemaTable<T>, xIDBTable
    {
        /// <summary>
        /// 데이터베이스 연결 정보
        /// </summary>
        public xDBConnectionInfo ConnectionInfo { get; protected set; }
        /// <summary>
        /// 데이터테이블의 데이터 목록
        /// </summary>
        public xDictionary<string, T> Rows { get; protected set; }
        /// <summary>
        /// 선택된 인덱스키 (GuiGrid.IndexKey)
        /// </summary>
        public string RowKey { get; protected set; }
        /// <summary>
        /// 데이터의 갯수
        /// </summary>
        public int Count { get { return Rows.Count; } }
        /// <summary>
        /// 데이터베이스 연결 어뎁터
        /// </summary>
        public xDBAdapter<T> DBAdapter { get; protected set; }
        /// <summary>
        /// xDataTable 클래스 생성자
        /// </summary>
        public xDataTable() : this(null) { }

        protected double UpdateFreq;
        protected double UpdateTime = xTime.Now();

        /// <summary>
        /// xDataTable 클래스 생성자
        /// </summary>
        /// <param name="SchemaTable">스키마 데이터테이블로부터 스크마정보를 복사하여 어플리케이션 실행에서 구조는 검증시키기 위해 사용</param>
        public xDataTable(xDataTable<T> SchemaTable) : base(SchemaTable)
        {
            // Reset runs before Rows is assigned, so RemoveDataAll must tolerate a null Rows;
            // moving Reset below the assignment would also work, but removing the null check would
            // not.
            Reset();
            Rows = new xDictionary<string, T>();
            DBAdapter = new xDBAdapter<T>(this);
        }
        /// <summary>
        /// xDataTable 초기화
        /// </summary>
        public virtual void Reset()
        {
            RowKey = null;
            RemoveDataAll();
        }
        /// <summary>
        /// 지정된 인덱스 키를 사용하여 데이터 행 얻기
        /// </summary>
        /// <param name="RowKey">인덱스 키(스트링)</param>
        /// <returns>데이터 행</returns>
        public T this[object RowKey]
        {
            get
            {
                try
                {
                    // A missing key or a null RowKey is swallowed, and default(T) is returned.
                    return Rows[RowKey.ToString()];
                }
                catch
                {
                    return default(T);
                }
            }
        }
        /// <summary>
        /// 지정된 위치에 데이터 행 얻기
        /// </summary>
        /// <param name="Index">위치</param>
        /// <returns>데이터 행</returns>
        public T GetValue(int Index)
        {
            try
            {
                return Rows.Values[Index];
            }
            catch
            {
                return default(T);
            }
        }
        /// <summary>
        /// 데이터 행의 프라이머리 키 문자로 얻기
        /// </summary>
        /// <param name="Row">데이터 행</param>
        /// <returns>프라이머리 키 문자</returns>
        public string GetPrimaryKey(xDataRow Row)
        {
            int i = 0;
            StringBuilder PrimaryKey = new StringBuilder();
            foreach (xDataColumn Col in this.PrimaryKey.Values)
            {
                xDataObject Field = Row[Col.Name];
                if (Field != null)
                {
                    // Null fields are skipped without adding a separator, so a row with a missing
                    // key field gives a shorter key than one built by IndexKeyToString.
                    if (i > 0) { PrimaryKey.Append('.'); }
                    PrimaryKey.Append(Field.Value);
                    i++;
                }
            }
            return PrimaryKey.ToString();
        }
        /// <summary>
        /// 인덱스 키의 조합(int,string) 키 문자 얻기
        /// </summary>
        /// <param name="IndexKey">인덱스 키 리스트</param>
        /// <returns>인덱스 키의 조합 문자</returns>
        public static string IndexKeyToString(params object[] IndexKey)
        {
            int i = 0;
            StringBuilder Value = new StringBuilder();
            foreach (object Obj in IndexKey)
            {
                // Parts are joined with '.', so (3, "abc") becomes "3.abc", the same form
                // StringToIndexKey splits apart.
                if (i > 0) { Value.Append('.'); }
                Value.Append(Obj);
                i++;
            }
            return Value.ToString();
        }
        /// <summary>
        /// 인덱스 키의 조합(int,string) 키 문자 리스트 얻기
        /// </summary>
        /// <param name="IndexKey">인덱컬럼의 리스트</param>
        /// <param name="StringKey">인덱스 키의 조합(int,string) 키 문자</param>
        /// <returns>인덱스 키의 조합(int,string) 키 문자 리스트</returns>
        public object[] StringToIndexKey(xDictionary<string, xDataColumn> IndexKey, string StringKey)
        {
            // Splitting on '.' means a string key part that contains a dot, or a float or double
            // written with a decimal point, yields too many parts and fails the count check. For
            // example, "3.5" for one double column splits into two parts.
            string[] Keys = StringKey.Split('.');
            if (Keys.Length != IndexKey.Count) { throw new xException(Name + " : Keys.Length(" + Keys.Length + ") != IndexKey.Count(" + IndexKey.Count + ")"); }
            object[] PrimaryKeys = new object[Keys.Length];
            int i = -1;
            foreach (xDataColumn Col in IndexKey.Values)
            {
                i++;
                // A column type not listed here leaves its slot null instead of throwing.
                if (Col.DataType == typeof(xDataSByte)) { PrimaryKeys[i] = sbyte.Parse(Keys[i]); }
                else if (Col.DataType == typeof(xDataByte)) { PrimaryKeys[i] = byte.Parse(Keys[i]); }
                else if (Col.DataType == typeof(xDataShort)) { PrimaryKeys[i] = short.Parse(Keys[i]); }
                else if (Col.DataType == typeof(xDataUShort)) { PrimaryKeys[i] = ushort.Parse(Keys[i]); }
                else if (Col.DataType == typeof(xDataInt)) { PrimaryKeys[i] = int.Parse(Keys[i]); }
                else if (Col.DataType == typeof(xDataUInt)) { PrimaryKeys[i] = uint.Parse(Keys[i]); }
                else if (Col.DataType == typeof(xDataLong)) { PrimaryKeys[i] = long.Parse(Keys[i]); }
                else if (Col.DataType == typeof(xDataULong)) { PrimaryKeys[i] = ulong.Parse(Keys[i]); }
                else if (Col.DataType == typeof(xDataFloat)) { PrimaryKeys[i] = float.Parse(Keys[i]); }
                else if (Col.DataType == typeof(xDataDouble)) { PrimaryKeys[i] = double.Parse(Keys[i]); }
                else if (Col.DataType == typeof(xDataString)) { PrimaryKeys[i] = Keys[i]; }
                else if (Col.DataType == typeof(xDataDateTime)) { PrimaryKeys[i] = DateTime.Parse(Keys[i]); }
            }
            return PrimaryKeys;
        }
        /// <summary>
        /// 데이터테이블에서 데이터 행 생성(데이터테이블에 추가되지는 않음)
        /// </summary>
        /// <returns>데이터 행</returns>
        public xDataRow CreateRow()
        {
            // T must have a public parameterless constructor and derive from xDataRow, or the cast
            // below throws.
            T Instance = (T)Activator.CreateInstance(typeof(T));
            xDataRow NewRow = (xDataRow)(object)Instance;
            foreach (xDataColumn Col in PrimaryKey.Values)
            {
                NewRow[Col.Name] = xDataObject.CreateDataObject(Col.DataType, Col.DefaultValue, true);
            }
            return NewRow;
        }
        /// <summary>
        /// 데이터의 행 추가(동일키의 데이터행이 있으면 대체됨)
        /// </summary>
        /// <param name="StringKey">지정된 키(생성시 값이 없으면 자동으로 생성됨)</param>
        /// <returns>행의 데이터 리턴</returns>
        public T InsertRow(string StringKey = "")
        {
            T Instance = (T)Activator.CreateInstance(typeof(T));
            xDataRow NewRow = (xDataRow)(object)Instance;
            if (StringKey.Length == 0)
            {
                int i = 0; object[] PrimaryKeys = new object[PrimaryKey.Count];
                foreach (xDataColumn Col in PrimaryKey.Values)
                {
                    PrimaryKeys[i] = Col.DefaultValue;
                    NewRow[Col.Name] = xDataObject.CreateDataObject(Col.DataType, PrimaryKeys[i], true);
                    i++;
                }
                StringKey = IndexKeyToString(PrimaryKeys);
                // Rows made with no key all hold the default key, so each further one gets a
                // numbered table key and none replaces another before the database numbers them.
                for (int n = 1; Rows.ContainsKey(StringKey); n++) { StringKey = IndexKeyToString(PrimaryKeys) + "#" + n; }
            }
            else
            {
                // A supplied key must have exactly one dot-separated part per primary key column,
                // or StringToIndexKey throws.
                int i = 0; object[] PrimaryKeys = StringToIndexKey(PrimaryKey, StringKey);
                foreach (xDataColumn Col in PrimaryKey.Values)
                {
                    NewRow[Col.Name] = xDataObject.CreateDataObject(Col.DataType, PrimaryKeys[i], true);
                    i++;
                }
            }
            NewRow.State = xDataRow.eState.Insert;
            // An existing row with the same key is dropped, not merged, so a re-insert replaces
            // the whole row and clears RowKey before it is set again below.
            RemoveRow(StringKey);
            Rows[StringKey] = Instance;
            RowKey = StringKey;
            return Instance;
        }
        /// <summary>
        /// 데이터의 행 추가(동일키의 데이터행이 있으면 대체됨)
        /// </summary>
        /// <param name="Instance">행의 데이터 인스턴스</param>
        /// <param name="DBUpdate">디비의 추가 업데이트 여부</param>
        public void InsertRow(T Instance, bool DBUpdate)
        {
            xDataRow Row = (xDataRow)(object)Instance;
            int i = 0; object[] PrimaryKeys = new object[PrimaryKey.Count];
            foreach (xDataColumn Col in PrimaryKey.Values)
            {
                // Unlike the other InsertRow, this takes the field objects themselves, so the key
                // relies on how each field converts to text when appended.
                PrimaryKeys[i] = Row[Col.Name];
                i++;
            }
            string StringKey = IndexKeyToString(PrimaryKeys);
            // With DBUpdate false, the row keeps its current State, so rows loaded from the server
            // can be cached without being queued for insert.
            if (DBUpdate) { Row.State = xDataRow.eState.Insert; }
            RemoveRow(StringKey);
            Rows[StringKey] = Instance;
            RowKey = StringKey;
        }
        /// <summary>
        /// 데이터 행 삭제
        /// </summary>
        /// <param name="RowKey">지정키</param>
        public void DeleteRow(string RowKey)
        {
            ((xDataRow)(object)Rows[RowKey]).State = xDataRow.eState.Delete;
            if (this.RowKey == RowKey) { this.RowKey = null; }
        }
        /// <summary>
        /// 데이터 행 제거(이전에 Update 된 행이면 복구 불가능)
        /// </summary>
        /// <param name="RowKey">지정키</param>
        public void RemoveRow(string RowKey)
        {
            Rows.Remove(RowKey);
            if (this.RowKey == RowKey) { this.RowKey = null; }
        }
        /// <summary>
        /// 모든 데이터 제거
        /// </summary>
        public void RemoveDataAll()
        {
            if (Rows != null) { Rows.Clear(); }
        }
        /// <summary>
        /// MySql 서버에 테이블 생성
        /// </summary>
        /// <param name="DBConnection">MySql DBConnection</param>
        /// <returns>성공 여부</returns>
        public virtual bool DBCreate(xDBConnection DBConnection)
        {
            return DBAdapter.CreateTable(DBConnection);
        }
        /// <summary>
        /// MySql 서버에 테이블 삭제
        /// </summary>
        /// <param name="DBConnection">MySql DBConnection</param>
        /// <returns>성공 여부</returns>
        public virtual bool DBDrop(xDBConnection DBConnection)
        {
            return DBAdapter.DropTable(DBConnection);
        }
        /// <summary>
        /// MySql 서버에서 데이터 테이블 선택 하기
        /// </summary>
        /// <param name="DBConnection">MySql DBConnection</param>
        /// <param name="Query">SQL 구문</param>
        /// <param name="Reload">초기화후 선택 여부</param>
        /// <returns>성공 여부</returns>
        public virtual bool DBSelect(xDBConnection DBConnection, string Query, bool Reload)
        {
            if (!DBAdapter.Select(DBConnection, Query, Reload)) { return false; }
            // After a select, the first row becomes the selected one. An empty result leaves
            // RowKey as it was.
            if (Rows.Values.Length > 0) { RowKey = GetPrimaryKey((xDataRow)(object)Rows.Values[0]); }
            return true;
        }
        /// <summary>
        /// MySql 서버에 선택한 행 Insert, Update, Delete 동기화
        /// </summary>
        /// <param name="DBConnection">MySql DBConnection</param>
        /// <returns>성공 여부</returns>
        public virtual bool DBUpdate(xDBConnection DBConnection, double Now = 0)
        {
            // When the time since the last sync reaches UpdateFreq, Now is forced to 0 so the sync
            // below runs. A call with the default Now of 0 always syncs, because the first test is
            // skipped and Now is already 0.
            if (Now - UpdateTime >= UpdateFreq) { UpdateTime = Now; Now = 0; }
            if (Now == 0)
            {
                // The order is deletes, then updates, then inserts, and the first failure returns
                // false without running the later steps.
                if (!DBAdapter.Delete(DBConnection)) { return false; }
                if (!DBAdapter.Update(DBConnection)) { return false; }
                if (!DBAdapter.Insert(DBConnection)) { return false; }
            }
            return true;
        }
        /// <summary>
        /// MySql 서버에 Insert
        /// </summary>
        public virtual bool DBInsert(xDBConnection DBConnection, xDataRow Row)
        {
            return DBAdapter.Insert(DBConnection, Row);
        }
    }
}
