using System;
using System.Xml;
using System.Runtime.InteropServices;

/// <summary>
/// Specific <see cref="ReportBase"/> to handle the last seven days.
/// </summary>
/// <see cref="ReportBase"/>
[ComVisible( true )]
public sealed class Last7DaysReport : ReportBase
{
   #region Internal constructors

   /// <summary>
   /// Initializes the instance of the 
   /// <see cref="Last7DaysReport"/> class using the 
   /// given parameters.
   /// </summary>
   /// <param name="source">
   /// The report source.
   /// </param>
   /// <param name="identifier">
   /// A value passed on to the base report.
   /// </param>
   /// <param name="context">
   /// The document context.
   /// </param>
   /// <param name="element">
   /// The element that defines the report. If null, the 
   /// report is put in error status.
   /// </param>
   /// <param name="namespaceManager">
   /// The namespaces manager. If null, the one of the 
   /// document context is used.
   /// </param>
   internal Last7DaysReport(ReportSource source, Int32 identifier, ExcelWorksheet context, XmlNode element, XmlNamespaceManager namespaceManager)
      :
      base(DateRange.Last7Days, source, identifier, context, element, namespaceManager == null ? context.GetNamespaceManager() : namespaceManager)
   {
      // A missing element does not throw: construction still completes and the error is recorded
      // on the instance.
      if ( element == null )
      {
         SetStatus(ErrorCode.Error);

         // The message names the definition of this report's source, read after the base
         // constructor has stored it.
         SetErrorMessage(String.Format(ResourceStrings.GetString(-994939620), GetSource().GetDefinition().GetName()));
      }
   }//Constructor

   /// <summary>
   /// Passing null for the namespace manager makes the base receive the document context's manager.
   /// </summary>
   internal Last7DaysReport(ReportSource source, Int32 identifier, ExcelWorksheet context, XmlNode element)
      :
      this(source, identifier, context, element, null) { }//Constructor

   /// <summary>
   /// With no element the report always starts in error status.
   /// </summary>
   internal Last7DaysReport(ReportSource source, Int32 identifier, ExcelWorksheet context)
      :
      this(source, identifier, context, null, null) { }//Constructor
   #endregion
}
