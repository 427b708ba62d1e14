/*
 * Builds a fixed, read-only list of consolidation functions, each pairing an Excel function id
 * with a display name. The static constructor parses the list once from a pipe-delimited "id=name"
 * string. convert rejects a string whose entry count differs from the enum's member count and
 * rejects repeated ids, so a bad string makes the type's initialization fail on first use.
 * FindIndexOfFunction searches the same list that FunctionList wraps, so an index it returns is a
 * valid index into FunctionList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.XLConsolidate.Classes
{
    [ComVisible(false)]
    public static class ConsolidationFunction
    {
        /// <summary>
        /// Values of Excel's 'XlConsolidationFunction' as used by 'Range.Consolidate(function As Long ...'
        /// </summary>
        public enum FunctionId
        {
            xlAverage = -4106,
            xlCount = -4112,
            xlCountNums = -4113,
            xlMax = -4136, 
            xlMin = -4139,
            xlProduct = -4149,
            xlStDev = -4155,
            xlStDevP = -4156,
            xlSum = -4157,
            xlVar = -4164,
            xlVarP = -4165,
        };

        [ComVisible(false)]
        public class FunctionInfo : IEquatable<FunctionInfo>
        {
            public readonly string Name;
            public readonly FunctionId Id; // Excel's values

            public FunctionInfo(string name, FunctionId id) 
            {
                this.Name = name;
                this.Id = id;
            }

            public bool Equals(FunctionInfo other) 
            {
                // Only Id is compared, so entries with the same id but different names are equal;
                // convert relies on this through List.Contains to detect repeated ids.
                return this.Id == other.Id; // Uniqueness tested when the list is built
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Read-only view of funcList, in the order of the delimited string, so index 0 is
        /// xlSum/"Sum".
        /// </summary>
        public static readonly IList<FunctionInfo> FunctionList; 

        private static readonly List<FunctionInfo> funcList; 

        /// <summary>
        /// Each entry is "FunctionId member name=display name"; the entry order becomes the list
        /// order.
        /// </summary>
        private const string valueNameFuncsDelimitedString = "xlSum=Sum|xlCount=Count|xlAverage=Average|xlMax=Max|xlMin=Min|xlProduct=Product|xlCountNums=Count Numbers|xlStDev=StdDev|xlStDevP=StdDevp|xlVar=Var|xlVarP=Varp";

        static ConsolidationFunction()
        {
            funcList = new List<FunctionInfo>();
            funcList.AddRange(convert(valueNameFuncsDelimitedString, '|', '='));
            FunctionList = funcList.AsReadOnly();
        }

        /// <summary>
        /// Returns -1 when no entry has the id; for example xlSum gives 0 and xlCount gives 1.
        /// </summary>
        public static int FindIndexOfFunction(FunctionId value)
        {
            return funcList.FindIndex(item => item.Id == value);
        }

        private static FunctionInfo[] convert(string delimitedValueNameString, char listDelimiter, char valueNameDelimiter)
        {
            string[] id_name_array = delimitedValueNameString.Split(new char[] { listDelimiter });

            // The string must hold exactly one entry per enum member, 11 here, so adding a
            // FunctionId member without a matching entry makes this throw.
            int enumValueCount = Enum.GetValues(typeof(FunctionId)).Length;
            int actualValueCount = id_name_array.Length;

            if (actualValueCount != enumValueCount)
            {
                throw new ArgumentException(string.Format("Parameter must contain exactly {0} id-name values but actually contains {1}", enumValueCount, actualValueCount), "delimitedValueNameString");
            }

            var result = new List<FunctionInfo>(id_name_array.Length);

            foreach (string id_name in id_name_array)
            {
                // The name is everything after the first '=', so "xlCountNums=Count Numbers" gives
                // id xlCountNums and name "Count Numbers"; an entry with no '=' gives -1 and
                // Substring then throws.
                int eqPos = id_name.IndexOf(valueNameDelimiter);
                FunctionId id = (FunctionId)Enum.Parse(typeof(FunctionId), id_name.Substring(0, eqPos));
                FunctionInfo info = new FunctionInfo(id_name.Substring(eqPos + 1), id);

                if (result.Contains(info))
                {
                    throw new ArgumentException(string.Format("Parameter contains duplicates for value {0}", info.Id), "delimitedValueNameString");
                }
                result.Add(info);
            }
            return result.ToArray();
        }
    }
}
