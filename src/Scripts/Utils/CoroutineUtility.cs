using System;
using System.Collections;
using UnityEngine;

public static class CoroutineUtility
{
    /// <summary>
    /// Keep calling Coroutine.MoveNext() until the iteration is complete.
    /// </summary>
    /// <param name="method">Method that will be executed synchronously.</param>
    public static void RunCoroutineSynchronously( IEnumerator method )
    {
        while( method.MoveNext() )
        {
            if( method.Current != null )
            {
                IEnumerator childEnumerator = null;

                try
                {
                    childEnumerator = (IEnumerator)method.Current;
                }
				catch( InvalidCastException )
				{
					continue;
                }

                RunCoroutineSynchronously( childEnumerator );
            }
        }
    }
}
