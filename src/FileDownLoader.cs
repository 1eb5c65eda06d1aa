/*
 * Returns a file's size in bytes; FileInfo.Length throws when the file does not exist.
 */
using System.IO;

/// <summary>
/// ダウンロードしたファイルの確認
/// </summary>
public static class FileDownLoader
{
	public static long GetFileSize (string path)
	{
		return new FileInfo (path).Length;
	}
}
