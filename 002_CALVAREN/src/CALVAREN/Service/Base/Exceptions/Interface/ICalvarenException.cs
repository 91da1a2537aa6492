/*
 * A contract for exceptions that expose a settable message and a numeric identifier.
 */
namespace CALVAREN.Service.Base.Exceptions.Interface
{
	internal interface ICalvarenException
	{
		string Message { get; set; }

		int Id { get; set; }
	}
}
