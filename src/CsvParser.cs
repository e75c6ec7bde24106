using System;
using System.Text;

/// <summary>
/// Base for CSV readers. Dispose and the finalizer both end in Dispose(bool), and subclasses use
/// is_disposed_ to release only once.
/// </summary>
public abstract class ACsvParser : IDisposable
{
	protected bool is_disposed_ = false;

	public abstract bool IsValid();

	public abstract byte[] GetCellAsBinary(int cell_x, int cell_y);
	public abstract string GetCellAsString(int cell_x, int cell_y);
	public abstract int GetCellAsInteger(int cell_x, int cell_y);
	public abstract bool GetCellBool(int cell_x, int cell_y);
	public abstract float GetCellAsReal(int cell_x, int cell_y);

	public abstract bool IsCellToExistData(int cell_x, int cell_y);

	public abstract int max_cell_x { get; }
	public abstract int max_cell_y { get; }
	protected abstract void Dispose(bool is_release_managed_code);

	protected ACsvParser(){}

	~ACsvParser()
	{
		Dispose(false);
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}

/// <summary>
/// csvファイル読込
/// </summary>
public class CsvParser : ACsvParser
{
	/// <summary>
	/// IntPtr.Zero once disposed. The cell getters check it and return their empty value instead of
	/// calling native code.
	/// </summary>
	IntPtr class_ptr_;

	public CsvParser()
	{
		class_ptr_ = DLLCsvParser.CreateCsvParser();
	}

	/// <summary>
	/// csvファイルを開く
	/// </summary>
	/// <param name="file">対象ファイル</param>
	/// <returns>true:成功、false:失敗</returns>
	public bool Open(AFileBase file)
	{
		// An invalid file returns false without reaching the native parser.
		if (!file.IsValid()) {
			return false;
		}
		return DLLCsvParser.Open(class_ptr_, file.NativePointerToInterfaceFile);
	}

	/// <summary>
	/// 有効なファイルか
	/// </summary>
	/// <returns>true:有効ファイル、false:ファイルが空</returns>
	public override bool IsValid()
	{
		return (class_ptr_ == IntPtr.Zero) ? false : DLLCsvParser.IsValid(class_ptr_);
	}

	/// <summary>
	/// 指定したcsvの列のデータをバイナリで取得する。
	/// </summary>
	/// <param name="cell_x">横位置</param>
	/// <param name="cell_y">縦位置</param>
	/// <returns>指定位置のバイナリ、存在しないなら null</returns>
	public override byte[] GetCellAsBinary(int cell_x, int cell_y)
	{
		if(class_ptr_ == IntPtr.Zero)
		{
			return null;
		}

		int data_size = DLLCsvParser.GetDataSizeBinary(class_ptr_, cell_x, cell_y);
		// A zero or negative size means the cell holds nothing, so null is returned rather than an
		// empty array.
		if(data_size <= 0)
		{
			return null;
		}

		byte[] bin = new byte[data_size];
		unsafe {
			fixed (byte* ptr = bin) {
				DLLCsvParser.GetCellAsBinary(class_ptr_, cell_x, cell_y, (IntPtr)ptr, data_size);
			}
		}
		return bin;
	}

	/// <summary>
	/// 指定したcsvの列のデータを文字列として取得する。
	/// </summary>
	/// <param name="cell_x">横位置</param>
	/// <param name="cell_y">縦位置</param>
	/// <returns>指定位置の文字列、存在しないなら 空文字列</returns>
	public override string GetCellAsString(int cell_x, int cell_y)
	{
		if(class_ptr_ == IntPtr.Zero)
		{
			return string.Empty;
		}

		int data_size = DLLCsvParser.GetDataSizeString(class_ptr_, cell_x, cell_y);
		if(data_size <= 0)
		{
			return string.Empty;
		}

		byte[] bin = new byte[data_size];
		unsafe {
			fixed (byte* ptr = bin) {
				DLLCsvParser.GetCellAsString(class_ptr_, cell_x, cell_y, (IntPtr)ptr, data_size);
			}
		}
		// The builder holds one more char than the byte count. Passing -1 as the length makes the
		// conversion from code page 932 stop at the first zero byte in bin.
		StringBuilder tmp = new StringBuilder(bin.Length + 1);
		DllBase.Win32.MultiByteToWideChar(932, 0, bin, -1, tmp, tmp.Capacity);
		return tmp.ToString();
	}

	/// <summary>
	/// 指定したcsvの列のデータを整数値として取得する。
	/// </summary>
	/// <param name="cell_x">横位置</param>
	/// <param name="cell_y">縦位置</param>
	/// <returns>指定位置の整数値、存在しないなら 0</returns>
	public override int GetCellAsInteger(int cell_x, int cell_y)
	{
		if(class_ptr_ == IntPtr.Zero)
		{
			return 0;
		}

		return DLLCsvParser.GetCellAsInteger(class_ptr_, cell_x, cell_y);
	}

	/// <summary>
	/// 指定したcsvの列のデータを真偽値として取得する。
	/// </summary>
	/// <param name="cell_x">横位置</param>
	/// <param name="cell_y">縦位置</param>
	/// <returns>指定位置の真偽値、存在しないなら false</returns>
	public override bool GetCellBool(int cell_x, int cell_y)
	{
		if(class_ptr_ == IntPtr.Zero)
		{
			return false;
		}

		return DLLCsvParser.GetCellBool(class_ptr_, cell_x, cell_y);
	}

	/// <summary>
	/// 指定したcsvの列のデータを実数値として取得する。
	/// </summary>
	/// <param name="cell_x">横位置</param>
	/// <param name="cell_y">縦位置</param>
	/// <returns>指定位置の実数値、存在しないなら 0.0</returns>
	public override float GetCellAsReal(int cell_x, int cell_y)
	{
		if(class_ptr_ == IntPtr.Zero)
		{
			return 0.0f;
		}

		return DLLCsvParser.GetCellAsReal(class_ptr_, cell_x, cell_y);
	}

	/// <summary>
	/// 指定したファイルの指定した位置に、突っ込まれてる文字列をVector3に変換して返します
	/// </summary>
	/// <param name="cell_x">セルX</param>
	/// <param name="cell_y">セルY</param>
	/// <param name="separator">区切り文字</param>
	/// <returns>Vector3</returns>
	public UnityEngine.Vector3 GetCellAsVector3(int cell_x, int cell_y, char separator = ',')
	{
		if(class_ptr_ == IntPtr.Zero)
		{
			return UnityEngine.Vector3.zero;
		}

		string str = GetCellAsString(cell_x, cell_y);
		if(string.IsNullOrEmpty(str))
		{
			return UnityEngine.Vector3.zero;
		}
		// Needs exactly three parts, such as "1.5,0,-2" with ','. Each part goes through
		// float.Parse with the invariant culture, so '.' is the decimal separator on every system;
		// it throws on text that is not a number.
		string[] split_str = str.Split(separator);
		if(split_str.Length != 3)
		{
			UnityEngine.Debug.LogError("[" + cell_x + "," + cell_y + "]Vector3形式ではありません");
			return UnityEngine.Vector3.zero;
		}
		System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
		return new UnityEngine.Vector3(float.Parse(split_str[0], invariant), float.Parse(split_str[1], invariant), float.Parse(split_str[2], invariant));
	}

	/// <summary>
	/// 指定位置のセルにデータが存在するか
	/// </summary>
	/// <param name="cell_x">横位置</param>
	/// <param name="cell_y">縦位置</param>
	/// <returns>true:存在する、false:存在しない</returns>
	public override bool IsCellToExistData(int cell_x, int cell_y)
	{
		if(class_ptr_ == IntPtr.Zero)
		{
			return false;
		}

		return DLLCsvParser.IsCellToExistData(class_ptr_, cell_x, cell_y);
	}

	/// <summary>
	/// X方向の最大セル数
	/// </summary>
	public override Int32 max_cell_x {
		get {
			return DLLCsvParser.GetMaxCellX(class_ptr_);
		}
	}

	/// <summary>
	/// Y方向の最大セル数
	/// </summary>
	public override Int32 max_cell_y {
		get {
			return DLLCsvParser.GetMaxCellY(class_ptr_);
		}
	}

	/// <summary>
	/// 解放処理
	/// </summary>
	protected override void Dispose(bool is_release_managed_code)
	{
		if(is_disposed_)
		{
			return;
		}

		if (class_ptr_ != IntPtr.Zero) {
			DLLCsvParser.DeleteCsvParser(class_ptr_);
		}
		// Zeroed after deletion so later calls hit the IntPtr.Zero guards instead of reaching a
		// deleted parser.
		class_ptr_ = IntPtr.Zero;

		is_disposed_ = true;
	}
}
