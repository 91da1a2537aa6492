namespace CALVAREN.Service.Query
{
	internal sealed partial class QueryService
	{
	}
}
