/*
 * Grows or shrinks an array to a new length by allocating a fresh array of the same element type
 * and copying over the leading elements that still fit.
 */
using System;
using System.Linq;

namespace CmCymetraIQ
{
    public class ArrayMgm
    { 
        public static System.Array ResizeArray(System.Array oldArray, int newSize)
        {
          int oldSize = oldArray.Length;
          System.Type elementType = oldArray.GetType().GetElementType();
          System.Array newArray = System.Array.CreateInstance(elementType,newSize);
          int preserveLength = System.Math.Min(oldSize,newSize);
          if (preserveLength > 0)
          System.Array.Copy (oldArray,newArray,preserveLength);
    return newArray; 
        }

    }
}
