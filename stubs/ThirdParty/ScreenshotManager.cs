// Stands in for ScreenshotManager (the mobile gallery-screenshot asset), with only what src calls. SaveScreenshot
// captures the screen on a later frame and saves it as a PNG under Application.persistentDataPath/<album>/<file name>
// (this engine stand-in draws nothing, so the image is a blank one of Screen.width x Screen.height), then raises
// OnScreenshotSaved(path) once.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

public static class ScreenshotManager {
	public static event Action<string> OnScreenshotSaved;

	public static void SaveScreenshot(string fileName, string albumName, string fileType) {
		ThirdPartyDriver.Later(() => {
			string folder = Path.Combine(Application.persistentDataPath, albumName);
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, fileName);
			File.WriteAllBytes(path, BlankPng(Math.Max(1, Screen.width), Math.Max(1, Screen.height)));
			if (OnScreenshotSaved != null) OnScreenshotSaved(path);
		});
	}

	// An 8-bit RGB PNG, all black.
	static byte[] BlankPng(int width, int height) {
		var png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
		var header = new byte[13];
		BigEndian(header, 0, (uint)width);
		BigEndian(header, 4, (uint)height);
		header[8] = 8;
		header[9] = 2;
		Chunk(png, "IHDR", header);
		var pixels = new MemoryStream();
		using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true)) {
			var row = new byte[1 + width * 3];
			for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
		}
		Chunk(png, "IDAT", pixels.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void Chunk(Stream s, string type, byte[] data) {
		var b = new byte[12 + data.Length];
		BigEndian(b, 0, (uint)data.Length);
		Encoding.ASCII.GetBytes(type).CopyTo(b, 4);
		data.CopyTo(b, 8);
		uint crc = 0xFFFFFFFF;
		for (int i = 4; i < 8 + data.Length; i++) {
			crc ^= b[i];
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
		}
		BigEndian(b, 8 + data.Length, ~crc);
		s.Write(b, 0, b.Length);
	}

	static void BigEndian(byte[] b, int at, uint v) {
		b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
	}
}
