using System.IO;
using System.Threading;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

namespace GamePackage.package
{
	/// <summary>
	/// One file of the game package: its path under the data folder.
	/// </summary>
	public class EntryInfo
	{
		public string mstrPath;
		public long mlSize;
	}

	/// <summary>
	/// Reads the game package (package.gp, a zip archive) on several threads at once and hands
	/// each file's bytes to the caller, who writes them.
	/// </summary>
	public class GPMultithreadExtractor
	{
		public delegate void delEntryExtracted(GPMultithreadExtractor kCaller, EntryInfo kEntryInfo, byte[] kBytes);
		public delegate void delAllExtracted(GPMultithreadExtractor kCaller);

		public object mkArgs;

		string mstrPackageFile;
		List<EntryInfo> mkEntries = new List<EntryInfo>();
		List<Thread> mkThreads = new List<Thread>();
		int miNextEntry;
		int miRunning;
		volatile bool mbReleased;

		/// <summary>
		/// Lists the package's files; their paths are added to kFiles.
		/// </summary>
		public GPMultithreadExtractor(string strPackageFile, List<string> kFiles)
		{
			mstrPackageFile = strPackageFile;
			using (ZipFile kZip = new ZipFile(strPackageFile))
			{
				foreach (ZipEntry kEntry in kZip)
				{
					if (kEntry.IsFile)
					{
						EntryInfo kInfo = new EntryInfo();
						kInfo.mstrPath = kEntry.Name;
						kInfo.mlSize = kEntry.Size;
						mkEntries.Add(kInfo);
						kFiles.Add(kEntry.Name);
					}
				}
			}
		}

		public void BeginExtracting(uint uiThreads, delEntryExtracted kOnEntry, delAllExtracted kOnAll, object kArgs)
		{
			mkArgs = kArgs;
			miNextEntry = 0;
			miRunning = (int)uiThreads;
			for (uint i = 0; i < uiThreads; ++i)
			{
				Thread kThread = new Thread(() => Extract(kOnEntry, kOnAll));
				kThread.IsBackground = true;
				mkThreads.Add(kThread);
				kThread.Start();
			}
		}

		void Extract(delEntryExtracted kOnEntry, delAllExtracted kOnAll)
		{
			using (ZipFile kZip = new ZipFile(mstrPackageFile))
			{
				int iEntry;
				while (!mbReleased && (iEntry = Interlocked.Increment(ref miNextEntry) - 1) < mkEntries.Count)
				{
					EntryInfo kInfo = mkEntries[iEntry];
					MemoryStream kBytes = new MemoryStream();
					using (Stream kIn = kZip.GetInputStream(kZip.GetEntry(kInfo.mstrPath)))
					{
						kIn.CopyTo(kBytes);
					}
					kOnEntry(this, kInfo, kBytes.ToArray());
				}
			}
			if (Interlocked.Decrement(ref miRunning) == 0 && kOnAll != null)
			{
				kOnAll(this);
			}
		}

		/// <summary>
		/// Stops the threads after the file each is reading.
		/// </summary>
		public void Release()
		{
			mbReleased = true;
			mkThreads.Clear();
		}
	}
}
