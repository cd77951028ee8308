// Stand-in for UnityEngine.ScreenCapture: nothing is drawn, so a screenshot is a blank (black) PNG image of the
// screen's size, written at the path.
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine {
  public static class ScreenCapture {
    public static void CaptureScreenshot(string filename) {
      var header = new byte[13];
      put(header, 0, (uint) Screen.width);
      put(header, 4, (uint) Screen.height);
      header[8] = 8; // bits a channel; colour type 2 (red, green, blue), no interlace
      header[9] = 2;
      var pixels = new MemoryStream();
      using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true)) {
        var row = new byte[1 + 3 * Screen.width]; // no filter, black pixels
        for (var y = 0; y < Screen.height; y++) z.Write(row);
      }
      using (var file = File.Create(filename)) {
        file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        chunk(file, "IHDR", header);
        chunk(file, "IDAT", pixels.ToArray());
        chunk(file, "IEND", new byte[0]);
      }
    }

    /// <summary>A PNG chunk: the data's length, its type and data, their CRC.</summary>
    static void chunk(Stream file, string type, byte[] data) {
      var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
      var numbers = new byte[4];
      put(numbers, 0, (uint) data.Length);
      file.Write(numbers);
      file.Write(typed);
      put(numbers, 0, crc(typed));
      file.Write(numbers);
    }

    static void put(byte[] bytes, int at, uint value) {
      for (var i = 0; i < 4; i++) bytes[at + i] = (byte) (value >> (24 - 8 * i));
    }

    static uint crc(byte[] bytes) {
      var c = 0xffffffffu;
      foreach (var b in bytes) {
        c ^= b;
        for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320u ^ (c >> 1) : c >> 1;
      }
      return ~c;
    }
  }
}
