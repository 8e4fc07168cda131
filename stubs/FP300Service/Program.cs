/*
 * Stand-in for Hugin's FP300Service.exe, the vendor's service program that the driver's
 * VendorService starts. It only reports that it was started, with its arguments, and exits.
 */
using System;

namespace FP300Service
{
	static class Program
	{
		static void Main(string[] args)
		{
			Console.WriteLine("FP300Service started " + string.Join(" ", args));
		}
	}
}
