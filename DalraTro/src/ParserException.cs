/*
 * Exception type for parser errors, with no message or data of its own.
 */
using System;
using DalraTro;

namespace DalraTro
{
    public class ParserException : Exception
    {
        public ParserException()
        {

        }
    }
}
