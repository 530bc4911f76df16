using System;
using System.Windows.Forms;

//Below is a simple demonstration of the Enum class.
public class EnumSamples
{
    // A common use of an enumeration is the definition of 
    // named integral constants for use within a program. 
    enum Days{ Saturday, Sunday, Monday, Tuesday, Wednesday, Thursday, Friday };

    // An enumeration whose items have explicitly assigned values, 
    // with an underlying type of int.
    enum BoilingPoints:int { Celcius=100, Fahrenheit=212 };

    // The following example defines a set of color constants, each 
    // holding a distinct bit value.
    enum Colors { Red = 1, Green = 2, Blue = 4, Yellow = 8 }



    // Prints the names and values of several enumerations.
    public static void PrintEnumerations()
    {
        //Here we print out a complete list of DialogResults. Both the name,
        // and corresponding value in the enum is printed
        Console.WriteLine("The DialagResults constants are:");
        Type myVar = typeof(DialogResult);
        string[] names = Enum.GetNames(myVar);
        
        string val;
        foreach (string s in names) 
        {
            val = Enum.Format( myVar, Enum.Parse(myVar, s), "d");
            // "{0,-11}" left-aligns the name in 11 columns so the values line up.
            Console.WriteLine("{0,-11}= {1}", s, val);
        }
        //The days and BoilingPoints enums can be displayed in a similar manner.
        {
            Type enumType = typeof(Days);
            Type BoilingPointsType = typeof(BoilingPoints);
            Console.WriteLine("The days of the week, and their corresponding values in the " 
                + "Days Enum are:");
            foreach (string s in Enum.GetNames(enumType)) 
            {
                Console.WriteLine("{0,-11}= {1}", s,
                    Enum.Format(enumType, Enum.Parse(enumType, s), "d"));
            }

			Console.WriteLine();
			Console.WriteLine("Enums can also be created which have values that represent "
				+ "some meaningful amount.");
			Console.WriteLine("The BoilingPoints Enum defines the following items, "
				+ "and corresponding values:");
			foreach (string s in Enum.GetNames(BoilingPointsType)) 
			{
				Console.WriteLine("{0,-11}= {1}", s, 
					Enum.Format(BoilingPointsType, Enum.Parse(BoilingPointsType, s), "d"));
			}
			//An enum can convert to a specified value using the ToObject method. In this case 
			//Enums are being converted from one to another.
			Enum myEnumInteger = BoilingPoints.Celcius;
			Type myEnum = myEnumInteger.GetType();
			// BoilingPoints uses int, so the underlying type printed is System.Int32 and Celcius
			// converts to 100.
			Type myEnumBase = System.Enum.GetUnderlyingType(myEnum);
			Console.WriteLine("type ="+myEnum.FullName);
			Console.WriteLine("new type ="+myEnumBase.FullName);
			Console.WriteLine("converted type ="+Convert.ChangeType(myEnumInteger,myEnumBase));
			int i = Convert.ToInt32(myEnumInteger);
			Console.WriteLine("i ="+i);
			// ToObject turns 100 back into BoilingPoints.Celcius.
			myEnumInteger  = (Enum)Enum.ToObject(typeof(BoilingPoints), i);
			Console.WriteLine("type ="+myEnum.FullName);

			//Below Enums will be parsed from strings
			Colors warmColor = (Colors)Enum.Parse(typeof(Colors), "1");
			//Create an Enum with no declaration, and cast to instance of Enum
			Colors myColors = (Colors)13; //Combines three Enum elements
			Console.WriteLine();
			Console.WriteLine("myColors holds a combination of colors. Namely: {0}", myColors);

			Console.WriteLine("The entries of the Colors Enum are:");
			string[] testVals = Enum.GetNames(typeof(Colors));

			foreach (string s in testVals) 
			{
				Console.WriteLine(s);
			} 
			Console.WriteLine();
			// Comma-separated names are ORed, so "Red, Yellow" is 1 | 8 = 9.
			Colors myOrange = (Colors)Enum.Parse(typeof(Colors), "Red, Yellow");
			Console.WriteLine("The myOrange value has the combined entries of {0}", myOrange);
		}
	}
}
