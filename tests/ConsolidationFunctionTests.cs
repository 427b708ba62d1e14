using ObroVik.AddIns.XLConsolidate.Classes;
using Xunit;

namespace Tests
{
    public class ConsolidationFunctionTests
    {
        [Fact]
        public void FunctionListNamesEveryExcelCodeOnceAndStartsWithSum()
        {
            Assert.Equal(System.Enum.GetValues(typeof(ConsolidationFunction.FunctionId)).Length, ConsolidationFunction.FunctionList.Count);
            Assert.Equal(0, ConsolidationFunction.FindIndexOfFunction(ConsolidationFunction.FunctionId.xlSum));
            Assert.Equal(-4106, (int)ConsolidationFunction.FunctionList[ConsolidationFunction.FindIndexOfFunction(ConsolidationFunction.FunctionId.xlAverage)].Id);
        }
    }
}
