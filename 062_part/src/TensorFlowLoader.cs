 /*
  * Finds libtensorflow.dll by scanning PATH for a directory that holds it and whose path contains
  * "NeuralNetworks", then loads it through LoadLibrary. It also maps two known subdirectory names
  * of that directory to fixed GUIDs. The path, directory, search error and module map are static
  * state shared by both entry points, and every access happens under syncRoot. FindLibrary keeps
  * its first outcome, whether a path or an error, so each later call returns at once.
  */
 using System; using System.Collections.Generic; using System.Diagnostics; using System.IO; using System.Reflection; using System.Runtime.InteropServices; public static class TensorFlowLoader {private const string LibraryName = "libtensorflow.dll";
static string libraryPath;
static string libraryDirectory;
static Exception searchError;
static readonly object syncRoot;
static readonly Dictionary<Guid, string> modules;
[DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Unicode, SetLastError = true)] static extern IntPtr LoadLibrary(string fileName);static TensorFlowLoader()
{modules = new Dictionary<Guid, string>(2);
syncRoot = new object();
}

/// <summary>
/// The search reruns whenever the map is empty. Callers get a new dictionary, so changes they make
/// do not reach the shared map.
/// </summary>
public static Dictionary<Guid, string> Modules{get{lock (syncRoot)
{if (modules.Count <= 0)
{FindModules();
}

// Once searchError is set, this code never clears it, so every later access logs it again.
if (searchError != null)
{Logger.LogError(searchError, "Failed to find analytics modules");
}

return new Dictionary<Guid, string>(modules);
}
}}public static void LoadTensorFlow()
{lock (syncRoot)
{try
{FindLibrary();
if (searchError != null)
{
Logger.LogError(searchError, "Failed to load TensorFlow");
}

LoadLibrary(libraryPath);
// SetLastError = true on the import lets this read the code that LoadLibrary left.
int errorCode = Marshal.GetLastWin32Error();
if (errorCode != 0)
{
Logger.LogError(string.Format("Tensorflow load failed with error code {0}", errorCode));
}

return;
}
catch (Exception)
{return;
}
}}private static void FindLibrary(){if (!string.IsNullOrEmpty(libraryPath) || searchError != null)
{return;
}

try
{string pathVariable = Environment.GetEnvironmentVariable("PATH") ?? "";
string[] entries = pathVariable.Split(';');
foreach (string directory in entries)
{if (File.Exists(Path.Combine(directory, LibraryName)) && directory.Contains("NeuralNetworks"))
{libraryPath = Path.Combine(directory, LibraryName);
libraryDirectory = directory;
break;
}
}

if (libraryPath == null)
{searchError = new FileNotFoundException(string.Format("Couldn't find TensorFlow library! Path var = {0}", pathVariable), LibraryName);
}
}
catch (Exception inner)
{searchError = new Exception(string.Format("Exception during {0} search", LibraryName), inner);
}}private static void FindModules()
{if (string.IsNullOrEmpty(libraryDirectory))
{FindLibrary();
}

if (string.IsNullOrEmpty(libraryDirectory))
{searchError = new DirectoryNotFoundException(string.Format("Couldn't find directory with {0}.", LibraryName));
return;
}

// Only subdirectories named exactly QueueCounter or HardHatDetection are registered; any other
// name is ignored.
foreach (string directory in Directory.GetDirectories(libraryDirectory))
{switch (Path.GetFileName(directory))
{case "QueueCounter":
modules.Add(Guid.Parse("35FC4843-AE5F-4954-8C38-B899224ED576"), directory);
break;
case "HardHatDetection":
modules.Add(Guid.Parse("AC4507D5-3F91-43B2-BD43-7832E7A984AD"), directory);
break;
}
}}}
