/*
 * Hands an MOInfo record to the data layer. Any failure is rewrapped as a message-only Exception.
 */
using TalveLia.SMS.Entity;
using System;

namespace TalveLia.SMS.BusinessFactory
{
	public class MOBusiness
	{
		public static void AddMOInfo(MOInfo mo)
		{
			try
			{
				DBFactory.MOFactory.AddMOInfo(mo);
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}
	}
}
