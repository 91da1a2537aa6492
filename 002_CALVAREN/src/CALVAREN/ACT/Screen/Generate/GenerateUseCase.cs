/*
 * Defines the data structure for the Generate screen. When the structure event fires, it builds a
 * dataset from one table definition and merges three more into it, so the screen's data holds all
 * four tables.
 */
using Agresso.Interface.CommonExtension;
using Agresso.Interface.TopGenExtension;
using Agresso.Interface.TopGenExtension.UseCase;
using Agresso.Interface.CommonExtension.Data;


namespace CALVAREN.ACT.Screen.Generate
{
    [TopGenUseCase("TMFL02", "Use Case for Screen: Generate CALVAREN File")]
    public class GenerateUseCase : IProjectUseCase
    {
        public void Initialize(IUseCaseEvents events)
        {
            events.OnCreateStructure += (sender, args) =>
            {
                DataSetBuilder builder = new DataSetBuilder();
                args.Data = builder.CreateDataSetStructure(new GenerateTableDefinitionA());
                // Merge adds each further table to the dataset assigned just above; assigning
                // args.Data again would drop the tables already built.
                args.Data.Merge(builder.CreateDataSetStructure(new AttributesTableDx()));
                args.Data.Merge(builder.CreateDataSetStructure(new GenerateTableDefinitionC()));
                args.Data.Merge(builder.CreateDataSetStructure(new OptionsTable()));
            };
        }
    }
}
