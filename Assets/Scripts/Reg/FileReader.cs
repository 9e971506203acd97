/*
 * Reads a whole file as UTF-8 text or as bytes, busy-waiting on WWW when the path contains "://"
 * and reading from disk otherwise; the last result is also kept in a field.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using System.IO;

public class FileReader {

	private string text;
	private byte[] bytes;

	public FileReader() {}

	public string ReadFile(string filePath) {

		if(filePath.Contains("://")){
			WWW www = new WWW(filePath);
			while (!www.isDone) {}
			text = www.text;
		}
		else text = File.ReadAllText(filePath, Encoding.UTF8); 
		return text;
	}

	public byte[] ReadFileBin(string filePath) {
		
		if(filePath.Contains("://")){
			WWW www = new WWW(filePath);
			while (!www.isDone) {}
			bytes = www.bytes;
		}
		else bytes = File.ReadAllBytes(filePath); 
		return bytes;
	}
}
