// Stand-in for the product licence store (the licence file and its vendor's verification), which lies outside
// this program. It ALWAYS refuses: no item is licensed and there is no serial number. No key, setting, date or
// start changes that.
namespace BrariVan.Stubs
{
    internal sealed class LicenseStore
    {
        private LicenseStore()
        {
        }

        public static LicenseStore Open()
        {
            return new LicenseStore();
        }

        public bool IsItemLicensed(string itemName)
        {
            return false;
        }

        public string GetSerialNumber()
        {
            return null;
        }
    }
}
