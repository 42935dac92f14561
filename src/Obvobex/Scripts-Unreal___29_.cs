using UnityEngine;
using System.Collections.Generic;

namespace Obvobex
{
    public delegate void ObvobexDelegateNull();

    public class DelegateCustom
    {
        public DelegateCustom()
        {
        }

        public List<object> listOfObjects = new List<object>();
        public List<string> listOfMethods = new List<string>();
    }
}
