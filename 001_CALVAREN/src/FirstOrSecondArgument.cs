using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using OfficeOpenXml.FormulaParsing.ExpressionGraph;
using OfficeOpenXml.FormulaParsing;
using OfficeOpenXml.FormulaParsing.Excel.Functions;

/// <summary>
/// Function that returns its second argument when more than one argument is given,
/// otherwise its first argument. The value returned is a <see cref="string"/>.
/// </summary>
/// <see cref="ExcelFunction"/>
[ComVisible( true )]
public sealed class FirstOrSecondArgument : ExcelFunction
{
   /// <summary>
   /// Evaluates the function with the given arguments.
   /// </summary>
   /// <returns>The instance of <see cref="CompileResult"/> holding the selected argument.</returns>
   /// <param name="arguments">Arguments.</param>
   /// <param name="context">Evaluation context.</param>
   public override CompileResult Execute( IEnumerable <FunctionArgument> arguments, ParsingContext context )
   {
      // At least one argument is required; ArgToString(arguments, 0) below relies on it.
      ValidateArguments(arguments, 1);

      // Any count above one selects index 1; arguments past the second are ignored.
      if ( Enumerable.Count( arguments ) > 1 )
      {
         return CreateResult(ArgToString(arguments, 1), DataType.String );
      }

      // Exactly one argument reaches here, so the first is returned as text.
      return CreateResult(ArgToString(arguments, 0), DataType.String);
   }
}
