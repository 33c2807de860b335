/*
 * Holds an array; Clone replaces it with a fresh shallow copy of the input, and the array starts
 * out empty.
 */
using System;
using System.Collections.Generic;

namespace ThreeGPP_AISGStack.Utility
{   
    class ArrayObj<T>
    {
        public T[] array = new T[0];
        public void Clone(T[] inputArray)
        {                        
            array = new T[inputArray.Length];
            inputArray.CopyTo(array, 0);
        }
    }
}
