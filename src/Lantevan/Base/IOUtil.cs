/*
 * Declares a class with only an empty constructor, so it holds no state or behavior.
 */
using UnityEngine;

namespace Lantevan.Base
{
    public class IOUtil
    {
        public IOUtil()
        {
        }
    }
}
