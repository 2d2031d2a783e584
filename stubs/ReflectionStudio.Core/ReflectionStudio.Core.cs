// Stand-in for the ReflectionStudio.Core library of the host program, which no registry serves:
// only the document base class and the error tracer that WPFExcelReport calls.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>
    /// The WPF UserControl that documents derive from; SetUp hands a document its global parameters.
    /// </summary>
    public class DocumentBase : UserControl
    {
        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
        }
    }
}

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        /// <summary>
        /// Writes the message and the exception to the error output.
        /// </summary>
        public static void Error(string strMessage, Exception exError)
        {
            Console.Error.WriteLine(strMessage);
            Console.Error.WriteLine(exError);
        }
    }
}
