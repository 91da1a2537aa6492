/*
 * Provides the data set structure for the settings screen. Initialize subscribes to the structure
 * event, and its handler combines the batch-size, header and license table definitions into one
 * data set for the controller to fill.
 */
using Agresso.Interface.TopGenExtension;
using Agresso.Interface.TopGenExtension.UseCase;
using Agresso.Interface.CommonExtension.Data;

namespace CALVAREN.ACT.Screen.Settings
{
    [TopGenUseCase("TMFL01", "Use Case for Screen: CALVAREN Settings")]
    public class SettingsUseCase : IProjectUseCase
    {
        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="events">An <see cref="T:Agresso.Interface.TopGenExtension.UseCase.IUseCaseEvents" /> instance</param>
        public void Initialize(IUseCaseEvents events)
        {
            events.OnCreateStructure += OnCreateStructure;
        }

        /// <summary>
        /// Builds the data structures
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void OnCreateStructure(object sender, CreateStructureEventArgs args)
        {
            var builder = new DataSetBuilder();

            // The batch-size structure becomes the base data set and the other two are merged into
            // it, so the result holds the tables from all three definitions.
            args.Data = builder.CreateDataSetStructure(new BatchSizeTableDefinition());
            args.Data.Merge(builder.CreateDataSetStructure(new HeaderTableBuilder()));
            args.Data.Merge(builder.CreateDataSetStructure(new Structures.SettingsLicense()));
        }
    }
}
