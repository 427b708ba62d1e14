#region Using Directives


#endregion

namespace ObroVik.AddIns.XLConsolidate.Classes
{
    /// <summary>
    /// Provides an abstraction layer above different progress control implementations (IProgressBarControl, IProgressControl).
    /// </summary>
    public interface IProgressControl
    {
        #region Properties

        /// <summary>
        /// Gets or sets the lower bound of a progress control range. 
        /// </summary>
        int Minimum { get; set; }

        /// <summary>
        /// Gets or sets the upper bound of a progress control range. 
        /// </summary>
        int Maximum { get; set; }

        /// <summary>
        /// Gets or sets the current position of a progress control. 
        /// </summary>
        int Position { get; set; }

        /// <summary>
        /// Gets or sets an amount by which a call to the progress control's PerformStep method increases the current position. 
        /// </summary>
        int Step { get; set; }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Increments the progress control's current position by the amount specified by the Step property.
        /// </summary>
        void PerformStep();

        #endregion // Methods
    }
}
