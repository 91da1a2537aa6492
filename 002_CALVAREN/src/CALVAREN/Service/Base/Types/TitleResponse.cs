/*
 * Carries TitleDefinition values in a list that starts empty rather than null.
 */
using System.Collections.Generic;

namespace CALVAREN.Service.Base.Types
{
    public class TitleResponse
    {
        public List<TitleDefinition> Values = new List<TitleDefinition>();
    }
}
