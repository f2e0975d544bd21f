using System;

namespace WellaLor
{
	/// <summary>
	/// ScreenManager history entry.
	/// </summary>
	public class ScreenManagerHistoryEntry
	{
		public Type ScreenType;
		public object[] Parameters;

		public ScreenManagerHistoryEntry( Type sType, object[] parameters)
		{
			ScreenType = sType;
			Parameters = parameters;

		}

		public ScreenManagerHistoryEntry(Type sType)
		{

			ScreenType = sType;


		}

		/// <summary>
		/// Equal only when the types match and every parameter compares equal in the same position.
		/// </summary>
		public static bool ObjectComparer( ScreenManagerHistoryEntry a, ScreenManagerHistoryEntry b)
		{
			bool isEqual = true;
			if( a.ScreenType == b.ScreenType)
			{
				// An entry built with the type-only constructor leaves Parameters null;
				// two null arrays compare equal, one null array does not.
				if(a.Parameters == null || b.Parameters == null)
				{
					isEqual = a.Parameters == b.Parameters;
				}
				else if(a.Parameters.Length == b.Parameters.Length)
				{
					for(int i = 0 ;i < a.Parameters.Length ; i++)
					{
						// Parameters compare with != on object, i.e. by reference, so equal boxed
						// values or equal strings in separate instances count as different.
						if(a.Parameters[i] != b.Parameters[i])
						{
							isEqual = false;
							break;
						}
					}
				}
				else
				{

					isEqual = false;
				}
				
				
			}
			else
			{
				isEqual = false;
			}

			return isEqual;
		}
		
		
		
	}
}
