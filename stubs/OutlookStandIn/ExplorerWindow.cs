// Stand-in for Outlook: its Explorer window, with the add-in's ribbon buttons over the message list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    public class ExplorerWindow : Form
    {
        public ExplorerWindow(StandInApplication outlook, object addIn)
        {
            Text = "Outlook (stand-in)";
            ClientSize = new System.Drawing.Size(760, 420);

            FlowLayoutPanel ribbon = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 44, Padding = new Padding(6) };
            string xml = ((IRibbonExtensibility)addIn).GetCustomUI("Microsoft.Outlook.Explorer");
            if (xml != null)
            {
                XElement customUI = XElement.Parse(xml);
                string onLoad = (string)customUI.Attribute("onLoad");
                if (onLoad != null) Call(addIn, onLoad);
                // Only button elements become controls, and only label and onAction are read;
                // Office also builds tabs and groups and honours other controls and callbacks such
                // as getLabel.
                foreach (XElement element in customUI.Descendants(customUI.Name.Namespace + "button"))
                {
                    Button button = new Button { Text = (string)element.Attribute("label"), AutoSize = true };
                    string onAction = (string)element.Attribute("onAction");
                    button.Click += delegate { Call(addIn, onAction); };
                    ribbon.Controls.Add(button);
                }
            }

            ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = true };
            list.Columns.Add("Folder", 140);
            list.Columns.Add("Date", 130);
            list.Columns.Add("From", 200);
            list.Columns.Add("Subject", 270);
            // All folders' mail goes into one list, while Outlook shows one folder at a time.
            foreach (StandInFolder folder in outlook.DefaultFolders)
                AddFolder(list, folder, folder.Name);
            list.SelectedIndexChanged += delegate
            {
                outlook.SelectedItems.Clear();
                outlook.SelectedItems.AddRange(list.SelectedItems.Cast<ListViewItem>().Select(i => (MailItem)i.Tag));
            };

            Controls.Add(list);
            Controls.Add(ribbon);
        }

        private static void AddFolder(ListView list, StandInFolder folder, string name)
        {
            foreach (StandInMail mail in folder.Mails.OrderByDescending(m => m.ReceivedTime))
            {
                string from = mail.SenderName.Length > 0 ? mail.SenderName : mail.SenderEmailAddress;
                list.Items.Add(new ListViewItem(new[] { name, mail.ReceivedTime.ToString("yyyy-MM-dd HH:mm"), from, mail.Subject }) { Tag = mail });
            }
            foreach (StandInFolder sub in folder.SubFolders)
                AddFolder(list, sub, name + "/" + sub.Name);
        }

        // Office calls the ribbon callbacks by name.
        private static void Call(object addIn, string method)
        {
            addIn.GetType().GetMethod(method).Invoke(addIn, new object[] { new StandInRibbon() });
        }

        private class StandInRibbon : IRibbonUI, IRibbonControl
        {
        }
    }
}
