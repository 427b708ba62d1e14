using ObroVik.AddIns.Common;
using ObroVik.AddIns.XLConsolidate.Localization;
using ObroVik.MSO;

namespace ObroVik.AddIns.XLConsolidate
{
	/// <summary>
	/// The add-in module the host creates: it creates the AddinManager and builds the ribbon
	/// layout whose buttons reach every wizard, a tab with one group of two boxes that the
	/// manager fills.
	/// </summary>
	public class AddinModule : ADXAddinModule, IMainModule
	{
		private readonly ADXExcelAppEvents events;
		private readonly AddinManager manager;

		public AddinModule(object hostApplication) : base(hostApplication)
		{
			this.events = new ADXExcelAppEvents(this);
			this.manager = new AddinManager(this);
			ADXRibbonTab tab = new ADXRibbonTab(GetContainer());
			tab.Id = "TabIxnenexData";
			tab.Caption = ObroVik.AddIns.Templates.Localization.ui.RibbonTabSingleName;
			ADXRibbonGroup group = new ADXRibbonGroup(GetContainer());
			tab.Controls.Add(group);
			group.Id = "TabIxnenexData_GroupMerge";
			group.Caption = ui.ribbonGroupCaption;
			group.Glyph = AddinImages.merge_group;
			group.Ribbons = ADXRibbons.msrExcelWorkbook;
			foreach (string id in new[] { "TabIxnenexData_GroupMerge_Box1", "TabIxnenexData_GroupMerge_Box2" }) {
				ADXRibbonBox box = new ADXRibbonBox(GetContainer());
				box.Id = id;
				group.Controls.Add(box);
				this.manager.GetRibbonBox(box);
			}
		}

		ADXAddinModule IMainModule.Instance {
			get { return this; }
		}

		ADXExcelAppEvents IMainModule.GetEvents() {
			return this.events;
		}
	}
}
