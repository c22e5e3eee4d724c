// Stand-in for Outlook: loads the add-in as Outlook loads a registered COM add-in and shows the Explorer.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Extensibility;

namespace OutlookStandIn
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            StandInApplication outlook = new StandInApplication(args.Length > 0 ? args[0] : "mailbox");
            object addIn = CreateAddIn("OutlookExcelListaus.Connect");
            IDTExtensibility2 extensibility = (IDTExtensibility2)addIn;
            Array custom = new object[0];
            // Null is passed as the add-in instance, where Outlook passes the add-in's COMAddIn
            // object.
            extensibility.OnConnection(outlook, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            System.Windows.Forms.Application.EnableVisualStyles();
            ExplorerWindow window = new ExplorerWindow(outlook, addIn);
            extensibility.OnStartupComplete(ref custom);
            window.FormClosing += delegate { extensibility.OnBeginShutdown(ref custom); };
            System.Windows.Forms.Application.Run(window);
            extensibility.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        // The class registered under the ProgId, from the assemblies beside the exe.
        public static object CreateAddIn(string progId)
        {
            // Add-ins are found by scanning the DLLs beside the exe for a ProgIdAttribute, not
            // through the registry entries Outlook reads.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                Type[] types;
                try { types = Assembly.LoadFrom(file).GetExportedTypes(); }
                catch { continue; }
                foreach (Type type in types)
                {
                    ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                    if (attribute != null && attribute.Value == progId) return Activator.CreateInstance(type);
                }
            }
            throw new InvalidOperationException("No add-in is registered as " + progId);
        }
    }
}
