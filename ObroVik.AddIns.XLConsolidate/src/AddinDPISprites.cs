/*
 * Supplies the add-in's pictures at three display scales: each public property builds a SpriteSet
 * whose Sprite100, Sprite150 and Sprite200 come from the matching AddinImages resources for 100%,
 * 150% and 200%. Every getter follows the same path: it checks its private static field, creates
 * the set on the first read, and returns the cached set from then on. The static fields are the
 * only shared state. No call order is needed, since any property can be read first.
 */
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// ComVisible(false) keeps this class out of the add-in's COM exposure, so the image cache is
    /// reachable only from managed code.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    static class AddinDPISprites
    {
        #region Private variables

        /// <summary>
        /// These are the cache fields for the properties below. Each starts null, is filled by its
        /// matching getter on first read, and then stays for the life of the process, since nothing
        /// in this class resets it.
        /// </summary>
        private static SpriteSet combine_Worksheets_Step_1 = null;
        private static SpriteSet combine_Worksheets_Step_2 = null;
        private static SpriteSet consolidate_1st_step = null;
        private static SpriteSet consolidate_byPosition = null;
        private static SpriteSet consolidate_checkbox_headers = null;
        private static SpriteSet consolidate_UseHeader = null;
        private static SpriteSet consolidate_UseLeftColumn = null;
        private static SpriteSet consolidate1_combine = null;
        private static SpriteSet consolidate2_copy_data = null;
        private static SpriteSet consolidate3_book_to_sheet = null;
        private static SpriteSet consolidate4_same_name = null;
        private static SpriteSet consolidate5_copy_sheets = null;
        private static SpriteSet copy_OneSheetByColumns = null;
        private static SpriteSet place_one_under_another = null;
        private static SpriteSet place_side_by_side = null;
        #endregion

        #region Public section

        /// <summary>
        /// The 200% image for this set comes from a resource whose name ends in _x2_17 rather than
        /// the _x2 suffix the other sets use, so keep that resource name when replacing the image.
        /// </summary>
        public static SpriteSet Combine_Worksheets_Step_1
        {
            get
            {
                // Null is the only sign that the set is not built yet. Because the field is never
                // cleared, the first read creates the SpriteSet and later reads return that same
                // instance.
                if (combine_Worksheets_Step_1 == null)
                    combine_Worksheets_Step_1 = new SpriteSet { Sprite100 = AddinImages.Combine_Worksheets_Step_1, Sprite150 = AddinImages.Combine_Worksheets_Step_1_x1_5, Sprite200 = AddinImages.Combine_Worksheets_Step_1_x2_17 };
                // Callers receive the shared cached object, so changing its Sprite properties
                // would change what every later reader of this property sees.
                return combine_Worksheets_Step_1;
            }
        }

        public static SpriteSet Combine_Worksheets_Step_2
        {
            get
            {
                if (combine_Worksheets_Step_2 == null)
                    combine_Worksheets_Step_2 = new SpriteSet { Sprite100 = AddinImages.Combine_Worksheets_Step_2, Sprite150 = AddinImages.Combine_Worksheets_Step_2_x1_5, Sprite200 = AddinImages.Combine_Worksheets_Step_2_x2 };
                return combine_Worksheets_Step_2;
            }
        }
        public static SpriteSet Consolidate_1st_step
        {
            get
            {
                if (consolidate_1st_step == null)
                    consolidate_1st_step = new SpriteSet { Sprite100 = AddinImages.Consolidate_1st_step, Sprite150 = AddinImages.Consolidate_1st_step_x1_5, Sprite200 = AddinImages.Consolidate_1st_step_x2 };
                return consolidate_1st_step;
            }
        }

        public static SpriteSet Consolidate_byPosition
        {
            get
            {
                if (consolidate_byPosition == null)
                    consolidate_byPosition = new SpriteSet { Sprite100 = AddinImages.Consolidate_byPosition, Sprite150 = AddinImages.Consolidate_byPosition_x1_5, Sprite200 = AddinImages.Consolidate_byPosition_x2 };
                return consolidate_byPosition;
            }
        }

        /// <summary>
        /// The 100% image is read from the lowercase consolidate_checkbox_headers resource, while
        /// the 150% and 200% images use capitalised names, so each of the three resource names must
        /// be matched on its own.
        /// </summary>
        public static SpriteSet Consolidate_checkbox_headers
        {
            get
            {
                if (consolidate_checkbox_headers == null)
                    consolidate_checkbox_headers = new SpriteSet { Sprite100 = AddinImages.consolidate_checkbox_headers, Sprite150 = AddinImages.Consolidate_checkbox_headers_x1_5, Sprite200 = AddinImages.Consolidate_checkbox_headers_x2 };
                return consolidate_checkbox_headers;
            }
        }

        /// <summary>
        /// The larger images come from Consolidate_use_header_x1_5 and Consolidate_use_header_x2,
        /// which are spelled differently from the Consolidate_UseHeader resource used for 100%.
        /// </summary>
        public static SpriteSet Consolidate_UseHeader
        {
            get
            {
                if (consolidate_UseHeader == null)
                    consolidate_UseHeader = new SpriteSet { Sprite100 = AddinImages.Consolidate_UseHeader, Sprite150 = AddinImages.Consolidate_use_header_x1_5, Sprite200 = AddinImages.Consolidate_use_header_x2 };
                return consolidate_UseHeader;
            }
        }

        public static SpriteSet Consolidate_UseLeftColumn
        {
            get
            {
                if (consolidate_UseLeftColumn == null)
                    consolidate_UseLeftColumn = new SpriteSet { Sprite100 = AddinImages.Consolidate_UseLeftColumn, Sprite150 = AddinImages.Consolidate_UseLeftColumn_x1_5, Sprite200 = AddinImages.Consolidate_UseLeftColumn_x2 };
                return consolidate_UseLeftColumn;
            }
        }

        /// <summary>
        /// The five numbered Consolidate sets follow one pattern: the base resource for 100%, the
        /// _x1_5 resource for 150% and the _x2 resource for 200%.
        /// </summary>
        public static SpriteSet Consolidate1_combine
        {
            get
            {
                if (consolidate1_combine == null)
                    consolidate1_combine = new SpriteSet { Sprite100 = AddinImages.Consolidate1_combine, Sprite150 = AddinImages.Consolidate1_combine_x1_5, Sprite200 = AddinImages.Consolidate1_combine_x2 };
                return consolidate1_combine;
            }
        }
        public static SpriteSet Consolidate2_copy_data
        {
            get
            {
                if (consolidate2_copy_data == null)
                    consolidate2_copy_data = new SpriteSet { Sprite100 = AddinImages.Consolidate2_copy_data, Sprite150 = AddinImages.Consolidate2_copy_data_x1_5, Sprite200 = AddinImages.Consolidate2_copy_data_x2 };
                return consolidate2_copy_data;
            }
        }
        public static SpriteSet Consolidate3_book_to_sheet
        {
            get
            {
                if (consolidate3_book_to_sheet == null)
                    consolidate3_book_to_sheet = new SpriteSet { Sprite100 = AddinImages.Consolidate3_book_to_sheet, Sprite150 = AddinImages.Consolidate3_book_to_sheet_x1_5, Sprite200 = AddinImages.Consolidate3_book_to_sheet_x2 };
                return consolidate3_book_to_sheet;
            }
        }
        public static SpriteSet Consolidate4_same_name
        {
            get
            {
                if (consolidate4_same_name == null)
                    consolidate4_same_name = new SpriteSet { Sprite100 = AddinImages.Consolidate4_same_name, Sprite150 = AddinImages.Consolidate4_same_name_x1_5, Sprite200 = AddinImages.Consolidate4_same_name_x2 };
                return consolidate4_same_name;
            }
        }
        public static SpriteSet Consolidate5_copy_sheets
        {
            get
            {
                if (consolidate5_copy_sheets == null)
                    consolidate5_copy_sheets = new SpriteSet { Sprite100 = AddinImages.Consolidate5_copy_sheets, Sprite150 = AddinImages.Consolidate5_copy_sheets_x1_5, Sprite200 = AddinImages.Consolidate5_copy_sheets_x2 };
                return consolidate5_copy_sheets;
            }
        }
        public static SpriteSet Copy_OneSheetByColumns
        {
            get
            {
                if (copy_OneSheetByColumns == null)
                    copy_OneSheetByColumns = new SpriteSet { Sprite100 = AddinImages.Copy_OneSheetByColumns, Sprite150 = AddinImages.Copy_OneSheetByColumns_x1_5, Sprite200 = AddinImages.Copy_OneSheetByColumns_x2 };
                return copy_OneSheetByColumns;
            }
        }
        /// <summary>
        /// Both Place_ properties read lowercase place_ resources, so the property names and the
        /// resource names differ in case.
        /// </summary>
        public static SpriteSet Place_one_under_another
        {
            get
            {
                if (place_one_under_another == null)
                    place_one_under_another = new SpriteSet { Sprite100 = AddinImages.place_one_under_another, Sprite150 = AddinImages.place_one_under_another_x1_5, Sprite200 = AddinImages.place_one_under_another_x2 };
                return place_one_under_another;
            }
        }

        public static SpriteSet Place_side_by_side
        {
            get
            {
                if (place_side_by_side == null)
                    place_side_by_side = new SpriteSet { Sprite100 = AddinImages.place_side_by_side, Sprite150 = AddinImages.place_side_by_side_x1_5, Sprite200 = AddinImages.place_side_by_side_x2 };
                return place_side_by_side;
            }
        }


        #endregion
    }
}
