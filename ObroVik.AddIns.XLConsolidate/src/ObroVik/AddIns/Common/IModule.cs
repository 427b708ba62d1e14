namespace ObroVik.AddIns.Common
{
    /// <summary>A module whose ribbon buttons follow the enabled state.</summary>
    public interface IModule
    {
        void EnableButtons(bool enable);
    }
}
