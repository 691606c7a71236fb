// The Internet Explorer stand-in, a WinForms program run under Mono (see README). It does the host's
// part and no more:
//   iexplore.exe /regasm [/u] <assembly>   regasm's part: registers (/u: unregisters) the assembly's
//                                          COM-visible classes with a Guid and calls their
//                                          [ComRegisterFunction] ([ComUnregisterFunction]) methods.
//   iexplore.exe [url]                     a browser window that loads the registered toolbars.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace InternetExplorer
{
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			if (args.Length > 0 && args[0] == "/regasm")
				Regasm(args[args.Length - 1], args.Length > 2 && args[1] == "/u");
			else
				Application.Run(new BrowserForm(args.Length > 0 ? args[0] : null));
		}

		/// <summary>HKCR\CLSID\{guid}\InprocServer32 for each COM-visible class with a Guid, then the
		/// registration methods that the class or its base classes declare, called with its Type.</summary>
		public static void Regasm(string path, bool unregister)
		{
			Assembly assembly = Assembly.LoadFrom(path);
			foreach (Type type in assembly.GetExportedTypes())
			{
				ComVisibleAttribute visible = type.GetCustomAttribute<ComVisibleAttribute>(false) ?? assembly.GetCustomAttribute<ComVisibleAttribute>();
				if (!type.IsClass || type.IsAbstract || visible?.Value == false || !type.IsDefined(typeof(GuidAttribute), false))
					continue;
				string key = @"CLSID\" + type.GUID.ToString("B");
				if (!unregister)
					using (RegistryKey server = Registry.ClassesRoot.CreateSubKey(key + @"\InprocServer32"))
					{
						server.SetValue(null, "mscoree.dll");
						server.SetValue("Class", type.FullName);
						server.SetValue("Assembly", assembly.FullName);
						server.SetValue("CodeBase", new Uri(assembly.Location).AbsoluteUri);
					}
				Type function = unregister ? typeof(ComUnregisterFunctionAttribute) : typeof(ComRegisterFunctionAttribute);
				for (Type declaring = type; declaring != null; declaring = declaring.BaseType)
					foreach (MethodInfo method in declaring.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (method.IsDefined(function, false))
							method.Invoke(null, new object[] { type });
				if (unregister)
					Registry.ClassesRoot.DeleteSubKeyTree(key, false);
			}
		}
	}
}
