/*
 * Returns the database test timestamp. Any failure is rethrown as a plain Exception that keeps
 * only the message.
 */
using System;

namespace TalveLia.SMS.BusinessFactory
{
	public class DBTestBusiness
	{
		public static DateTime TestDB()
		{
			try
			{
				return DBFactory.DBTestFactory.TestDB();
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}
	}

}
