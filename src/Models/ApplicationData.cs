/*
 * Holds saved application settings: a recent-files list, a licence holder name and a serial
 * number, raising property-change notifications when any of them changes. LoadFromXml and
 * SaveToXml write the object to and read it from an XML file. On any load error, a new default
 * instance is returned instead. A serial is 40 characters: the first 32 are a hex MD5 digest, and
 * the last 8 are a year-month-day expiry date. IsSerialValid recomputes that digest from the
 * holder name and the date, and IsSerialExpired compares the date with the current local time.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

using DataModel;
using DataModel.Utilities;

namespace belteFen.Models
{
	public class ApplicationData : ModelBase
	{
		private BindingList<string> m_recentFiles = new BindingList<string>();

		public BindingList<string> RecentFiles
		{
			get
			{
				return m_recentFiles;
			}
			set
			{
				if (value != m_recentFiles)
				{
					m_recentFiles = value;
					OnPropertyChanged("RecentFiles");
				}
			}
		}
		private String m_licenceHolder;

		public String LicenceHolder
		{
			get
			{
				return m_licenceHolder;
			}
			set
			{
				if (m_licenceHolder == value)
					return;
				m_licenceHolder = value;
				OnPropertyChanged("LicenceHolder");
			}
		}

		private String m_serialNumber;

		public String SerialNumber
		{
			get
			{
				return m_serialNumber;
			}
			set
			{
				if (m_serialNumber == value)
					return;
				m_serialNumber = value;
				OnPropertyChanged("SerialNumber");
			}
		}

		public static ApplicationData LoadFromXml(string filename)
		{
			try
			{
				// Any exception, such as a missing file or malformed XML, yields a default
				// instance instead of propagating.
				return SerializeHelper.DeserializeFromXml<ApplicationData>(filename);
			}
			catch (Exception)
			{
				return new ApplicationData();
			}
		}

		public void SaveToXml(string filename)
		{
			SerializeHelper.SerializeToXml<ApplicationData>(this, filename);
		}

		public bool IsSerialValid()
		{
			if (String.IsNullOrEmpty(LicenceHolder) | String.IsNullOrEmpty(SerialNumber))
				return false;

			if (SerialNumber.Length != 40)
				return false;

			// The date part is hashed together with the holder name, so changing the date alters
			// the expected digest.
			String strDateStr = SerialNumber.Substring(32, 8);
			String strSerialKey = LicenceHolder + strDateStr + "SERIAL_SALT_PLACEHOLDER";

			MD5 md5Hash = MD5.Create();
			// Convert the input string to a byte array and compute the hash. 
			byte[] bByte = Encoding.ASCII.GetBytes(strSerialKey);
			byte[] data = md5Hash.ComputeHash(bByte);

			// Create a new Stringbuilder to collect the bytes 
			// and create a string.
			StringBuilder sBuilder = new StringBuilder();

			// Loop through each byte of the hashed data  
			// and format each one as a hexadecimal string. 
			for (int i = 0; i < data.Length; i++)
			{
				// Two uppercase hex digits per byte turn the 16 digest bytes into 32 characters;
				// the serial prefix is uppercased below, so lowercase input still matches.
				sBuilder.Append(data[i].ToString("X2"));
			}

			return (String.Compare(sBuilder.ToString(), SerialNumber.Substring(0, 32).ToUpper()) == 0);
		}

		public bool IsSerialExpired()
		{
			try
			{
				if (SerialNumber != null && SerialNumber.Length == 40)
				{
					String strDateStr = SerialNumber.Substring(32, 8);
					int nYear = int.Parse(strDateStr.Substring(0, 4));
					int nMonth = int.Parse(strDateStr.Substring(4, 2));
					int nDay = int.Parse(strDateStr.Substring(6, 2));

					// The date is midnight at the start of the encoded day, so the licence counts
					// as expired throughout that day.
					DateTime licenceExpiredTime = new DateTime(nYear, nMonth, nDay);
					if (licenceExpiredTime < System.DateTime.Now)
						return true;

					return false;
				}
				else
				{
					return true;
				}
			}
			catch (Exception)
			{
				// Non-numeric digits or an impossible date such as month 13 land here and count as
				// expired.
				return true;
			}
		}
	}
}
