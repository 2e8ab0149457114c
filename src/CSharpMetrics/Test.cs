/*
 * Small classes whose methods branch, loop and nest. Test stores a date and prints it as a long
 * time, Switch and Logic branch on integers, and Test2 and Inner have only empty members.
 */
using System;

namespace CSharpMetrics
{  
	class Test
	{
		public TimeZone TimeZone { get; set; }
	
		DateTime date;

		public DateTime Date 
		{
			get { return date; }
			set { date = value; }
		}

		public Test (DateTime date)
		{
			Date = date;
		}

		protected void Switch (int input)
		{
			switch (input) {
				case 1:
				case 0:
					Console.WriteLine ("0-1");
					break;
				case 2:
				case 3:
				case 4:
					Console.WriteLine ("2-4");
					break;
				default:
					Console.WriteLine ("Other");
					break;
			}
		}

		/// <summary>
		/// Under MethodVisitor, Logic scores eight: five ifs, the ?: condition, the while and the
		/// one switch section, while || adds nothing.
		/// </summary>
		public void Logic (int a, int b, int c)
		{
			if (a == 0 || a > 4) {
				if (c == 4 ? a == 1 : b == 2) {
					Switch (b);
				} else {
					Switch (a);
				}
			} else if (b == 2) {
				Switch (b);
				while (a-- > 0) {
					Switch (a);
				}
			} else {
				Switch (c);
				switch (b) { 
					case 2:
						if (a == 2) {
							if (b == 2)	Switch (c);
						}
						break;
				}
			}
		}
		
		public override string ToString ()
		{
			return Date.ToLongTimeString();
		}
	
		protected class Inner
		{
			public Inner ()
			{}
		
			public void Method() {}
		}
	}


	class Test2
	{
		public void Nothing() {}
	}
	
}
