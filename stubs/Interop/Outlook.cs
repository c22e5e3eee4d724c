// Stand-in for the Microsoft.Office.Interop.Outlook interop assembly: only the members that the
// add-in and the Outlook stand-in call.
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Only the inbox and sent-mail folders are declared; the real enum has many more default
    /// folders.
    /// </summary>
    public enum OlDefaultFolders
    {
        olFolderSentMail = 5,
        olFolderInbox = 6
    }

    public enum OlImportance
    {
        olImportanceLow = 0,
        olImportanceNormal = 1,
        olImportanceHigh = 2
    }

    public interface Application
    {
        NameSpace GetNamespace(string Type);
        Explorer ActiveExplorer();
    }

    public interface NameSpace
    {
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface MAPIFolder
    {
        string EntryID { get; }
        Items Items { get; }
        Folders Folders { get; }
    }

    public interface Folders : IEnumerable
    {
    }

    /// <summary>
    /// Unlike Outlook's Items collection, this one is not enumerable and has no Count; it can be
    /// walked only with GetFirst and GetNext.
    /// </summary>
    public interface Items
    {
        void Sort(string Property, bool Descending);
        object GetFirst();
        object GetNext();
    }

    public interface MailItem
    {
        object Parent { get; }
        DateTime ReceivedTime { get; }
        DateTime SentOn { get; }
        string Subject { get; }
        string Body { get; }
        string Categories { get; }
        OlImportance Importance { get; }
        Attachments Attachments { get; }
        PropertyAccessor PropertyAccessor { get; }
        string SenderName { get; }
        string SenderEmailType { get; }
        string SenderEmailAddress { get; }
        AddressEntry Sender { get; }
        Recipients Recipients { get; }
        string To { get; }
    }

    public interface Attachments
    {
        int Count { get; }
        Attachment this[int Index] { get; }
    }

    public interface Attachment
    {
        PropertyAccessor PropertyAccessor { get; }
        string FileName { get; }
        string DisplayName { get; }
    }

    public interface PropertyAccessor
    {
        object GetProperty(string SchemaName);
    }

    public interface AddressEntry
    {
        ExchangeUser GetExchangeUser();
    }

    public interface ExchangeUser
    {
        string PrimarySmtpAddress { get; }
    }

    public interface Recipients : IEnumerable
    {
    }

    public interface Recipient
    {
        string Name { get; }
        string Address { get; }
        AddressEntry AddressEntry { get; }
    }

    public interface Explorer
    {
        Selection Selection { get; }
    }

    public interface Selection
    {
        int Count { get; }
        object this[int Index] { get; }
    }
}
