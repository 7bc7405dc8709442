/*
 * Builds a release by running publish.bat, writing release\readme.txt with the optional version
 * name (from the first argument), git branch and commit, then zipping the folder under a name
 * built from them and deleting the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace ConvertronPublish {
	class Program {
		private const string headPath = @".git\HEAD";
		private const string refPath = @".git\refs\heads";

		static void Main(string[] args) {
			string name = "";
			if (args.Length > 0) {
				name = args[0];
			}

			string branch;
			string commit = GetCommit(out branch);
			Process process = Process.Start("publish.bat");
			process.WaitForExit();

			File.WriteAllText(Path.Combine("release", "readme.txt"), (string.IsNullOrWhiteSpace(name) ? "" : ("Name der Version: " + name + "\r\n")) + "Aktueller Branch: " + branch + "\r\nAktueller Commit: " + commit + "\r\n");

			string zipName = "convertron_release";
			if (!string.IsNullOrWhiteSpace(name)) {
				zipName += "_" + name + "_(" + commit.Substring(0, 7) + ").zip";
			} else {
				zipName += "_" + commit.Substring(0, 7) + ".zip";
			}
			// CreateFromDirectory throws if the target file exists, so a zip with the same name is
			// removed first.
			File.Delete(zipName);
			ZipFile.CreateFromDirectory("release", zipName);

			Directory.Delete("release", true);
		}

		private static string GetCommit(out string branch) {
			// HEAD holds "ref: refs/heads/<branch>" (the name may hold slashes), whose commit stands
			// in a loose ref file or in packed-refs, or a bare commit id when it is detached.
			string head = File.ReadAllText(headPath).Trim();
			// Limiting the split to three parts keeps a branch such as "feature/x" whole. A
			// detached id has no slash, so it returns at the next check.
			string[] parts = head.Split(new[] { '/' }, 3);
			if (parts.Length < 3) {
				branch = "HEAD";
				return head;
			}
			branch = parts[parts.Length - 1].Trim();

			try {
				return File.ReadAllText(Path.Combine(refPath, branch)).Trim();
			} catch (IOException) {
			}
			// Substring(4) drops "ref:", leaving " refs/heads/<branch>". This matches the end of a
			// packed-refs line, whose first token is the commit.
			return Array.Find(File.ReadAllLines(@".git\packed-refs"), line => line.EndsWith(head.Substring(4))).Split(' ')[0];
		}
	}
}
