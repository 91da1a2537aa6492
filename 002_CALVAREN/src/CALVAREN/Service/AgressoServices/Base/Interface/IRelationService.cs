/*
 * A contract for linking an entity to a master file and for loading values from a master file or
 * from a string array.
 */
using Agresso.Meta;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Service.AgressoServices.Base.Interface
{
	internal interface IRelationService
	{
		void SetRelations(IMasterFile masterFile, EntityBase entity);

		void RetrieveValues(IMasterFile masterFile);

		void RetrieveValues(string[] values);
	}
}
