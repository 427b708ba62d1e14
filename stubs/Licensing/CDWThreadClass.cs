// Stands in for the licensing component that reports the add-in's registration, activation and
// trial state. It always refuses: not registered, not activated, 0 trial days.
namespace IxneNex
{
    public class CDWThreadClass
    {
        /// <summary>Opens the licence record of the product; the stand-in holds none.</summary>
        public void Method1(string productRegistryPath, string productCode)
        {
        }

        /// <summary>Closes the licence record.</summary>
        public void Method3()
        {
        }

        /// <summary>Registered.</summary>
        public bool Property3 { get { return false; } }

        /// <summary>Activated.</summary>
        public bool Property4 { get { return false; } }

        /// <summary>The registration record (registered name); empty when not registered.</summary>
        public string Property5 { get { return string.Empty; } }

        /// <summary>The registration data (licence details); empty when not registered.</summary>
        public string Property6 { get { return string.Empty; } }

        /// <summary>Trial days left.</summary>
        public int Property7 { get { return 0; } }
    }
}

namespace AdxCDWLoader
{
    /// <summary>The same licensing component under the name its loader gives it.</summary>
    public class CDWThreadClass : IxneNex.CDWThreadClass
    {
    }
}
