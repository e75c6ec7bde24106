/*
 * CsvParser is read from a code page 932 file holding quoted commas, a doubled quote, a line break
 * inside quotes and a trailing broken byte, then checked as text, numbers, bools and vectors, on
 * an empty file and after Dispose.
 */
using System.IO;
using System.Text;
using Xunit;

public class CsvTests
{
	static CsvParser OpenCsv(out FileSystemWindows fs)
	{
		// .NET does not include code page 932 by default; registering the provider lets
		// GetEncoding(932) succeed.
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		string dir = Capture.TempDir();
		string text = "名前,\"a,b\",12\r\n1.5,TRUE,\"1.5,2,3\"\n\"x\"\"y\nz\",abc,\"1,2\",0\n";
		// 0x82 opens a two-byte character but is followed by a newline, so the cell decodes as "A"
		// plus the replacement character U+FFFD.
		byte[] broken = { (byte)'A', 0x82, (byte)'\n' };
		File.WriteAllBytes(Path.Combine(dir, "table.csv"), [.. Encoding.GetEncoding(932).GetBytes(text), .. broken]);
		File.WriteAllBytes(Path.Combine(dir, "empty.csv"), new byte[0]);
		fs = new FileSystemWindows();
		fs.AddFolder(dir);
		CsvParser csv = new CsvParser();
		using AFileBase file = fs.FileOpen("table.csv");
		Assert.True(csv.Open(file));
		return csv;
	}

	[Fact]
	public void CsvCellsReadAsTextNumbersAndBools()
	{
		using CsvParser csv = OpenCsv(out FileSystemWindows fs);
		using (fs)
		{
			Assert.True(csv.IsValid());
			// Four columns come from the third record, which has four cells; four rows come from
			// the three records plus the broken line, since the quoted line break does not start a
			// row.
			Assert.Equal(4, csv.max_cell_x);
			Assert.Equal(4, csv.max_cell_y);
			Assert.Equal("名前", csv.GetCellAsString(0, 0));
			Assert.Equal("a,b", csv.GetCellAsString(1, 0));
			Assert.Equal("x\"y\nz", csv.GetCellAsString(0, 2));
			Assert.Equal("A\uFFFD", csv.GetCellAsString(0, 3));
			Assert.Equal(new byte[] { (byte)'1', (byte)'2' }, csv.GetCellAsBinary(2, 0));
			Assert.Equal(12, csv.GetCellAsInteger(2, 0));
			// The text "abc" is not a number and reads as 0.
			Assert.Equal(0, csv.GetCellAsInteger(1, 2));
			Assert.Equal(1.5f, csv.GetCellAsReal(0, 1));
			Assert.True(csv.GetCellBool(1, 1));
			// A numeric cell counts as a bool: "12" reads as true and "0" as false, like "TRUE".
			Assert.True(csv.GetCellBool(2, 0));
			Assert.False(csv.GetCellBool(3, 2));
			Assert.True(csv.IsCellToExistData(3, 2));
			// The first record has only three cells, so column 3 of row 0 holds no data.
			Assert.False(csv.IsCellToExistData(3, 0));
			Assert.Equal("", csv.GetCellAsString(9, 9));
			Assert.Null(csv.GetCellAsBinary(9, 9));

			UnityEngine.Vector3 v = csv.GetCellAsVector3(2, 1);
			Assert.Equal((1.5f, 2f, 3f), (v.x, v.y, v.z));
			// The parts are read the same under a culture whose decimal separator is a comma.
			CommaDecimalCulture.Run(() => Assert.Equal(1.5f, csv.GetCellAsVector3(2, 1).x));
			// "1,2" has only two parts, so the parser reports the cell position on stderr and
			// returns a zero vector.
			string err = Capture.Stderr(() => v = csv.GetCellAsVector3(2, 2));
			Assert.Contains("[2,2]Vector3形式ではありません", err);
			Assert.Equal(0f, v.x);

			using CsvParser empty = new CsvParser();
			using AFileBase file = fs.FileOpen("empty.csv");
			Assert.True(empty.Open(file));
			// Open succeeds on an empty file, but with no cells the parser is not valid.
			Assert.False(empty.IsValid());
		}
	}

	[Fact]
	public void DisposedCsvParserGivesEmptyValues()
	{
		// Disposed by hand, without using, so that calls made after Dispose can be checked.
		CsvParser csv = OpenCsv(out FileSystemWindows fs);
		fs.Dispose();
		csv.Dispose();
		Assert.False(csv.IsValid());
		Assert.Equal("", csv.GetCellAsString(0, 0));
		Assert.Null(csv.GetCellAsBinary(0, 0));
		Assert.Equal(0, csv.GetCellAsInteger(2, 0));
		Assert.False(csv.IsCellToExistData(0, 0));
		Assert.Equal(0f, csv.GetCellAsVector3(2, 1).x);
		Assert.False(new CsvParser().IsValid());
	}
}
