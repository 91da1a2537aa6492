/*
 * Defines the Load screen's data structure. When the structure event fires, the dataset is built
 * from a single header table definition, which the Load controller later resets, fills and reads.
 */
using Agresso.Interface.CommonExtension;
using Agresso.Interface.TopGenExtension;
using Agresso.Interface.TopGenExtension.UseCase;
using Agresso.Interface.CommonExtension.Data;

namespace CALVAREN.ACT.Screen.Load
{
    [TopGenUseCase("TMFL03", "Use Case for Screen: Load CALVAREN File")]
    public class LoadUseCase : IProjectUseCase
    {
        public void Initialize(IUseCaseEvents events)
        {
            events.OnCreateStructure += (sender, args) =>
            {
                DataSetBuilder builder = new DataSetBuilder();
                args.Data = builder.CreateDataSetStructure(new HeaderTable());
            };
        }
    }
}
