// Stand-in for Outlook: its mail store, read from a mailbox folder (Inbox/, Sent Items/, a
// subdirectory a subfolder, a *.eml file a mail item), behind the interop stand-in interfaces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using MimeKit;

namespace OutlookStandIn
{
    /// <summary>The application, its MAPI namespace and its one explorer window.</summary>
    public class StandInApplication : Application, NameSpace, Explorer
    {
        private readonly StandInFolder _inbox;
        private readonly StandInFolder _sent;

        /// <summary>What is selected in the explorer's message list.</summary>
        public List<MailItem> SelectedItems { get; } = new List<MailItem>();

        public StandInApplication(string mailboxPath)
        {
            _inbox = new StandInFolder(Path.Combine(mailboxPath, "Inbox"));
            _sent = new StandInFolder(Path.Combine(mailboxPath, "Sent Items"));
        }

        public IEnumerable<StandInFolder> DefaultFolders => new[] { _inbox, _sent };

        /// <summary>
        /// Type is ignored here; Outlook supports only "MAPI".
        /// </summary>
        public NameSpace GetNamespace(string Type) => this;

        /// <summary>
        /// Always returns this, while Outlook returns null when no explorer window is open.
        /// </summary>
        public Explorer ActiveExplorer() => this;

        /// <summary>
        /// Any value other than the inbox gives Sent Items; Outlook returns the folder that matches
        /// the requested type.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) =>
            FolderType == OlDefaultFolders.olFolderInbox ? _inbox : _sent;

        public Selection Selection => new StandInList<MailItem>(SelectedItems);
    }

    public class StandInFolder : MAPIFolder
    {
        public StandInFolder(string path)
        {
            EntryID = Path.GetFullPath(path);
            Name = Path.GetFileName(path);
            Mails = Directory.GetFiles(path, "*.eml").OrderBy(f => f).Select(f => new StandInMail(f, this)).ToList();
            SubFolders = Directory.GetDirectories(path).OrderBy(d => d).Select(d => new StandInFolder(d)).ToList();
        }

        public string Name { get; }
        public List<StandInMail> Mails { get; }
        public List<StandInFolder> SubFolders { get; }
        public string EntryID { get; }
        public Items Items => new StandInItems(Mails);
        public Folders Folders => new StandInList<StandInFolder>(SubFolders);
    }

    /// <summary>A folder's items, sorted by a named date property and walked with GetFirst/GetNext.</summary>
    public class StandInItems : Items
    {
        private readonly List<StandInMail> _mails;
        private int _next;

        public StandInItems(IEnumerable<StandInMail> mails)
        {
            _mails = mails.ToList();
        }

        public void Sort(string Property, bool Descending)
        {
            PropertyInfo property = typeof(MailItem).GetProperty(Property.Trim('[', ']'))
                ?? throw new COMException("Unknown property " + Property);
            _mails.Sort((a, b) => ((IComparable)property.GetValue(a)).CompareTo(property.GetValue(b)) * (Descending ? -1 : 1));
        }

        public object GetFirst()
        {
            _next = 0;
            return GetNext();
        }

        public object GetNext() => _next < _mails.Count ? _mails[_next++] : null;
    }

    /// <summary>The Outlook collections that the add-in walks: enumerable, with Count and a 1-based index.</summary>
    public class StandInList<T> : List<T>, Folders, Recipients, Selection, Attachments
    {
        public StandInList(IEnumerable<T> items) : base(items)
        {
        }

        object Selection.this[int Index] => this[Index - 1];

        Attachment Attachments.this[int Index] => (Attachment)this[Index - 1];
    }

    /// <summary>MAPI properties by schema name; an unknown one throws, as in Outlook.</summary>
    public class StandInPropertyAccessor : PropertyAccessor
    {
        /// <summary>
        /// Each accessor here holds a single property, while Outlook items expose many.
        /// </summary>
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public StandInPropertyAccessor(string schemaName, object value)
        {
            _properties[schemaName] = value;
        }

        public object GetProperty(string SchemaName)
        {
            object value;
            if (!_properties.TryGetValue(SchemaName, out value))
                throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            return value;
        }
    }

    /// <summary>A sender or recipient; with no Exchange directory here it is its own address entry.</summary>
    public class StandInAddress : Recipient, AddressEntry
    {
        public StandInAddress(MailboxAddress address)
        {
            Name = address.Name ?? string.Empty;
            Address = address.Address ?? string.Empty;
        }

        public string Name { get; }
        public string Address { get; }
        public AddressEntry AddressEntry => this;
        public ExchangeUser GetExchangeUser() => null;
    }

    public class StandInAttachment : Attachment
    {
        public StandInAttachment(MimePart part)
        {
            FileName = part.FileName;
            DisplayName = part.FileName;
            // An inline part with a Content-ID (a signature logo, say) is a hidden attachment.
            PropertyAccessor = new StandInPropertyAccessor("http://schemas.microsoft.com/mapi/proptag/0x7FFE000B",
                !part.IsAttachment && !string.IsNullOrEmpty(part.ContentId));
        }

        public PropertyAccessor PropertyAccessor { get; }
        public string FileName { get; }
        public string DisplayName { get; }
    }

    public class StandInMail : MailItem
    {
        public StandInMail(string path, StandInFolder parent)
        {
            MimeMessage message = MimeMessage.Load(path);
            Parent = parent;
            // Both times come from the Date header, while Outlook keeps separate sent and received
            // times.
            ReceivedTime = SentOn = message.Date.LocalDateTime;
            Subject = message.Subject ?? string.Empty;
            // An HTML-only message gets an empty Body here; Outlook gives a plain-text rendering.
            Body = message.TextBody ?? string.Empty;
            Categories = message.Headers["Keywords"] ?? string.Empty;
            string importance = message.Headers["Importance"] ?? string.Empty;
            Importance = importance.Equals("high", StringComparison.OrdinalIgnoreCase) ? OlImportance.olImportanceHigh
                : importance.Equals("low", StringComparison.OrdinalIgnoreCase) ? OlImportance.olImportanceLow
                : OlImportance.olImportanceNormal;
            StandInAddress sender = new StandInAddress(message.From.Mailboxes.FirstOrDefault() ?? new MailboxAddress(string.Empty, string.Empty));
            Sender = sender;
            SenderName = sender.Name;
            SenderEmailAddress = sender.Address;
            Recipients = new StandInList<StandInAddress>(message.To.Mailboxes.Concat(message.Cc.Mailboxes).Select(m => new StandInAddress(m)));
            To = string.Join("; ", message.To.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name));
            Attachments = new StandInList<StandInAttachment>(message.BodyParts.OfType<MimePart>()
                .Where(p => p.FileName != null).Select(p => new StandInAttachment(p)));
            using (MemoryStream headers = new MemoryStream())
            {
                message.Headers.WriteTo(headers);
                PropertyAccessor = new StandInPropertyAccessor("http://schemas.microsoft.com/mapi/proptag/0x007D001F",
                    System.Text.Encoding.UTF8.GetString(headers.ToArray()));
            }
        }

        public object Parent { get; }
        public DateTime ReceivedTime { get; }
        public DateTime SentOn { get; }
        public string Subject { get; }
        public string Body { get; }
        public string Categories { get; }
        public OlImportance Importance { get; }
        public Attachments Attachments { get; }
        public PropertyAccessor PropertyAccessor { get; }
        public string SenderName { get; }
        /// <summary>
        /// Always SMTP; Outlook reports EX for Exchange senders.
        /// </summary>
        public string SenderEmailType => "SMTP";
        public string SenderEmailAddress { get; }
        public AddressEntry Sender { get; }
        public Recipients Recipients { get; }
        public string To { get; }
    }
}
