using ObroVik.MSO;

namespace ObroVik.AddIns.Common
{
    /// <summary>
    /// The add-in module as the modules it hosts see it: the module itself and its Excel events.
    /// </summary>
    public interface IMainModule
    {
        ADXAddinModule Instance { get; }
        ADXExcelAppEvents GetEvents();
    }
}
