/*
 * Internal Json.NET list that also exposes the list it wraps.
 */
using System.Collections;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    internal interface IWrappedList : IList
    {
        object UnderlyingList { get; }
    }
}
