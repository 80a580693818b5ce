using System;
using BrariVan.Core.Credential;
using BrariVan.Stubs;

namespace BrariVan.Core.Licensing
{
    /// <summary>
    /// A licensable item, known by its name.
    /// </summary>
    public sealed class LicenseItemName
    {
        public static readonly LicenseItemName ChangeManagement = new LicenseItemName("ChangeManagement");
        public static readonly LicenseItemName KnowledgeBaseForTechnicians = new LicenseItemName("KnowledgeBaseForTechnicians");
        public static readonly LicenseItemName KnowledgeBaseEndUsers = new LicenseItemName("KnowledgeBaseEndUsers");
        public static readonly LicenseItemName KnowledgeBaseSubscription = new LicenseItemName("KnowledgeBaseSubscription");
        public static readonly LicenseItemName ScheduledWorkOrders = new LicenseItemName("ScheduledWorkOrders");

        private LicenseItemName(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The installed licence as the licence store reports it.
    /// </summary>
    public sealed class License
    {
        private readonly LicenseStore _store;

        internal License(LicenseStore store)
        {
            _store = store;
        }

        /// <summary>The licence serial number, or null when there is none.</summary>
        public string SerialNumber
        {
            get { return _store.GetSerialNumber(); }
        }

        public bool IsItemLicensed(LicenseItemName item)
        {
            return _store.IsItemLicensed(item.Name);
        }
    }

    public static class LicensingFactory
    {
        public static Licensing GetInstance(SecurityCredentials credentials)
        {
            return new Licensing();
        }
    }

    /// <summary>
    /// Access to the licence for a signed-in caller.
    /// </summary>
    public sealed class Licensing : IDisposable
    {
        internal Licensing()
        {
        }

        public License GetLicense()
        {
            return new License(LicenseStore.Open());
        }

        public void Dispose()
        {
        }
    }
}
