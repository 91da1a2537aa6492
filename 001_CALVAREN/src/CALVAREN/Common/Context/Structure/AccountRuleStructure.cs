/*
 * Account rule covering a period range, with a fixed array of seven dimension rules.
 */
namespace CALVAREN.Common.Context.Structure
{
    public class AccountRuleStructure
    {
        public int PeriodFrom { get; set; }
        public int PeriodTo { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public AccountDimRule[] Dim;

        public AccountRuleStructure()
        {
            // Every slot starts null; callers fill them by index 0 to 6.
            Dim = new AccountDimRule[7];                   // internaly structure account has 7 dimentions
        }
    }
}
