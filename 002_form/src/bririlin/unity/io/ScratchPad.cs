using java.io;
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace bririlin.unity.io
{
  /// <summary>
  /// Every member is inert. Reads return null, 0 or 0L, and writes do nothing, so callers must
  /// handle a null stream or array and zero values.
  /// </summary>
  public class ScratchPad
  {
    /// <summary>
    /// Protected so the class is used only through its static members.
    /// </summary>
    protected ScratchPad()
    {
    }

    /// <summary>
    /// スクラッチパッドにバイナリ読み込み用のストリームをオープンする
    /// Smartポートは使用できません。
    /// </summary>
    /// <param name="spid">スクラッチパッド ID</param>
    /// <param name="pos">スクラッチパッドのデータ読み込み開始位置</param>
    /// <param name="length">スクラッチパッドに読み込むデータ長</param>
    /// <returns>読み込み用の DataInputStream オブジェクト</returns>
    public static DataInputStream OpenDataInputStream(int spid, int pos, int length)
    {
      // Always null, so the caller gets no stream to read from.
      return null;
    }

    /// <summary>
    /// スクラッチパッドにバイナリ書き込み用のストリームをオープンする。
    /// Smartポートは使用できません。
    /// </summary>
    /// <param name="spid">スクラッチパッド ID</param>
    /// <param name="pos">スクラッチパッドのデータ書き込み開始位置</param>
    /// <param name="length">スクラッチパッドに書き込むデータ長</param>
    /// <returns>書き込み用の DataOutputStream</returns>
    public static DataOutputStream OpenDataOutputStream(int spid, int pos, int length)
    {
      // Always null, so the caller gets no stream to write to.
      return null;
    }

    /// <summary>
    /// スクラッチパッドに読み書き用のストリームをオープンする
    /// </summary>
    /// <param name="spid">スクラッチパッド ID</param>
    /// <param name="pos">スクラッチパッドのデータ処理開始位置</param>
    /// <param name="length">スクラッチパッドに読み書きするデータ長</param>
    /// <param name="mode">モード</param>
    /// <returns>Is==null​ストリーム、 Os==nullストリーム</returns>
    public static object Open(int spid, int pos, int length, int mode)
    {
      // Always null whatever the mode, so neither an input nor an output stream is available.
      return null;
    }

    /// <summary>
    /// スクラッチパッドから指定サイズのバイト配列をリードする
    /// </summary>
    /// <param name="spid">スクラッチパッド ID</param>
    /// <param name="pos">スクラッチパッドのデータ読み込み開始位置</param>
    /// <param name="length">スクラッチパッドに読み込むデータ長</param>
    /// <returns>byte配列</returns>
    public static byte[] ReadByteArray(int spid, int pos, int length)
    {
      // Always null, not an empty array, so the result must be null-checked before use.
      return null;
    }

    /// <summary>
    /// スクラッチパッドに指定サイズのバイト配列をライトする
    /// </summary>
    /// <param name="spid">スクラッチパッド ID</param>
    /// <param name="pos">スクラッチパッドのデータ書き込み開始位置</param>
    /// <param name="data">ライトするバイト配列</param>
    public static void WriteByteArray(int spid, int pos, byte[] data)
    {
    }

    /// <summary>
    /// スクラッチパッドから int 型のデータをリードする
    /// </summary>
    /// <param name="spid">スクラッチパッド ID</param>
    /// <param name="pos">スクラッチパッドのデータ読み込み開始位置</param>
    /// <returns>int データ</returns>
    public static int ReadInt(int spid, int pos)
    {
      // Always 0, which cannot be told apart from a stored zero.
      return 0;
    }

    /// <summary>
    /// スクラッチパッドに int 型のデータをライトする
    /// </summary>
    /// <param name="spid">スクラッチパッド ID</param>
    /// <param name="pos">スクラッチパッドのデータ書き込み開始位置</param>
    /// <param name="data">データ</param>
    public static void WriteInt(int spid, int pos, int data)
    {
    }

    /// <summary>
    /// スクラッチパッドから long 型のデータをリードする
    /// </summary>
    /// <param name="spid">スクラッチパッド ID</param>
    /// <param name="pos">スクラッチパッドのデータ読み込み開始位置</param>
    /// <returns>long データ</returns>
    public static long ReadLong(int spid, int pos)
    {
      return 0L;
    }

    /// <summary>
    /// スクラッチパッドに long 型のデータをライトする
    /// </summary>
    /// <param name="spid">スクラッチパッド ID</param>
    /// <param name="pos">スクラッチパッドのデータ書き込み開始位置</param>
    /// <param name="data">データ</param>
    public static void WriteLong(int spid, int pos, long data)
    {
    }

    /// <summary>
    /// 指定したスクラッチパッドの有効なエリアのサイズを返す
    /// </summary>
    /// <param name="spid">スクラッチパッド ID</param>
    /// <returns>サイズ</returns>
    public static int GetSPSize(int spid)
    {
      // Always 0, so any size check against it finds no usable area.
      return 0;
    }
  }
}
