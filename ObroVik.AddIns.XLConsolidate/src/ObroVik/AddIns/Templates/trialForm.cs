namespace ObroVik.AddIns.Templates
{
    /// <summary>
    /// Shown when the licence check refuses: the licence state and the links to buy or ask
    /// support. It only closes; the check reads the licence state itself.
    /// </summary>
    internal class trialForm : aboutForm
    {
        internal trialForm(RegistratorInfo info) : base(info, info.ProductName)
        {
        }
    }
}
