// Stand-in for WDev.CWDDelegateWL, the base class that WinDev's runtime gives the classes of 002_WL.
// WinDev binds a WLanguage procedure to each object; here the host sets Procedure, a .NET callback,
// and ExecuteDelegate calls it with the parameters that PrepareAppel and AddParam gathered.
using System;
using System.Collections.Generic;

namespace WDev
{
    public abstract class CWDDelegateWL
    {
        // One call is gathered per thread, since events may fire on several threads at once.
        [ThreadStatic]
        private static List<object> parameters;

        public Action<object[]> Procedure;

        public abstract object GetDelegate();

        protected void PrepareAppel(int count)
        {
            parameters = new List<object>(count);
        }

        protected void AddParam(object value)
        {
            parameters.Add(value);
        }

        protected void ExecuteDelegate()
        {
            Procedure(parameters.ToArray());
        }
    }
}
