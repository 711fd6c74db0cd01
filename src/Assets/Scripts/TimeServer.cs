/*
 * Static helpers that convert between Gregorian year, month, day and time values and Julian Day
 * Numbers, format them as display text, and step, compare and subtract times. Two time forms are
 * used. One is a single double whose integer part is the day number and whose fraction is the part
 * of the day elapsed. The other is DTime, which keeps the day number in jd and the day fraction in
 * h24. Every date conversion goes through YmdToJd and JdToYmd, and the ...C methods split the day
 * fraction down to centiseconds. Format and unit choices are passed as the TD_ and TIU_ integer
 * codes, and the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeServer {
	private const int GREGORIAN = 0;
	/// <summary>
	/// Display-format codes read by JdToYmdStr, JdToHmsStr and JdToHmsCStr. Each name lists its
	/// fields: WD is the weekday, H_M the hours and minutes, S the seconds and C the centiseconds.
	/// HRS selects a 24-hour clock and PM a 12-hour clock with am/pm.
	/// </summary>
	public const int TD_Y = 1;
	public const int TD_M_Y = 2;
	public const int TD_D_M_Y = 3;
	public const int TD_WD_D_M_Y = 4;
	public const int TD_D_M_Y_H_M_HRS = 5;
	public const int TD_WD_D_M_Y_H_M_HRS = 6;
	public const int TD_D_M_Y_H_M_PM = 7;
	public const int TD_WD_D_M_Y_H_M_PM = 8;
	public const int TD_D_M_Y_H_M_S_HRS = 9;
	public const int TD_WD_D_M_Y_H_M_S_HRS = 10;
	public const int TD_D_M_Y_H_M_S_PM = 11;
	public const int TD_WD_D_M_Y_H_M_S_PM = 12;
	public const int TD_D_M_Y_H_M_S_C_HRS = 13;
	public const int TD_WD_D_M_Y_H_M_S_C_HRS = 14;
	public const int TD_D_M_Y_H_M_S_C_PM = 15;
	public const int TD_WD_D_M_Y_H_M_S_C_PM = 16;
	
	/// <summary>
	/// Time-unit codes, numbered from the largest unit to the smallest. DiffTime and DiffTimeC
	/// return them to name the unit of a difference, and the stepping methods and NumIntervals
	/// switch on them.
	/// </summary>
	public const int TIU_YEARS = 0;
	public const int TIU_MONTHS = 1;
	public const int TIU_DAYS = 2;
	public const int TIU_HOURS = 3;
	public const int TIU_MINUTES = 4;
	public const int TIU_SECONDS = 5;
	public const int TIU_CENTISECONDS = 6;
	
	//----------------------------------------------------------------------
	public TimeServer() {
		
	}
	//----------------------------------------------------------------------
	public static string GetCurrentTime() {
		// Reads the local clock and builds "yyyy-MM-dd HH:mm:00", padding the month, day, hour and
		// minute to two digits by hand. Seconds are always written as 00, so month 3 at 9:05 comes
		// out as "...-03-.. 09:05:00".
		DateTime val;
		val = DateTime.Now;
		int iYear = val.Year;
		string sY = string.Empty + iYear;
		int iM = val.Month;
		string sM;
		if (iM < 10) {
			sM = "0" + iM;
		} else {
			sM = string.Empty + iM;
		}
		int iD = val.Day;
		string sD;
		if (iD < 10) {
			sD = "0" + iD;
		} else {
			sD = string.Empty + iD;
		}
		int iHh = val.Hour;
		string sHh;
		if (iHh < 10) {
			sHh = "0" + iHh;
		} else {
			sHh = string.Empty + iHh;
		}
		int iMm = val.Minute;
		string sMm;
		if (iMm < 10) {
			sMm = "0" + iMm;
		} else {
			sMm = string.Empty + iMm;
		}
		string ts = sY + "-" + sM + "-" + sD + " " + sHh + ":" + sMm + ":00";
		return ts;
	}
	//----------------------------------------------------------------------
	//Computes the Julian Day (long) given Year, Month and Day
	//----------------------------------------------------------------------
	public static long YmdToJd(int iYear, int iMonth, int iDay) {
		// Integer Julian Day Number arithmetic. Every division truncates toward zero, and the
		// formula depends on that: for January, (lm - 14) / 12 is -13 / 12, which gives -1.
		long lJD;
		
		long lm, ly;
		
		lm = iMonth;
		ly = iYear;
		
		if (ly < 0)
			++ly; // No year zero in Gregorian calendar, so -1 = 1 BC, etc.
		
		// Trace for year 2000, month 1, day 1: 1 - 32075 + 1461*6799/4 (2483334) + 367*11/12 (336)
		// - 3*(6899/100)/4 (51) gives 2451545.
		lJD = iDay - 32075 + 1461L * (ly + 4800 + (lm - 14) / 12) / 4L +
			367L * (lm - 2 - (lm - 14) / 12 * 12) / 12L - 3 *
				((ly + 4900 + (lm - 14) / 12) / 100) / 4L;
		
		return lJD;
	} //YmdToJd
	
	//----------------------------------------------------------------------
	//converts a Julian Day into a year, month, day Gregorian date
	//----------------------------------------------------------------------
	public static List<int> JdToYmd(long lJD) {
		int Y, m, d; // Year, month and day
		long l, n, i, j;
		
		List<int> iDateI = new List<int>();
		
		// Inverse of YmdToJd using the same truncating integer steps, so 2451545 comes back as
		// [2000, 1, 1]. The list always holds three items in the order year, month, day, and
		// callers index it by position.
		l = lJD + 68569L;
		n = 4 * l / 146097L;
		l = l - (146097L * n + 3) / 4;
		i = 4000 * (l + 1) / 1461001; // that's 1461000.75 rounded up
		l = l - 1461 * i / 4 + 31; // that's 1460.75 rounded down
		j = 80 * l / 2447; // that's 2446.75 rounded down
		d = (int)(l - 2447 * j / 80);
		l = j / 11; // that's 2445.75 rounded down
		m = (int)(j + 2 - 12 * l);
		Y = (int)(100 * (n - 49) + i + l);
		if (Y <= 0) // no year zero in the Gregorian calendar
			--Y;
		
		iDateI.Add (Y);
		iDateI.Add (m);
		iDateI.Add (d);
		
		return iDateI;
	}//JdToYmd;
	//----------------------------------------------------------------------
	public static string JdToDow(long IJD) {
		
		// Index 0 is padding, because the computed dow is always between 1 and 7.
		string[] iDayOfWeek = new string[] { "xxx","Mon","Tue","Wed","Thu","Fri","Sat","Sun"
		};
		
		int dow;
		int NDN;
		
		// 2452113 maps to index 7 ("Sun") and 2452114 maps to index 1 ("Mon"). Days on or before
		// the first count backward from Sunday, and later days count forward from Monday, so the %
		// 7 operand is never negative. For example, 2451545 is 568 days before; 568 % 7 is 1,
		// giving index 6, "Sat".
		if (IJD <= 2452113) {
			NDN = (int)((2452113 - IJD) % 7);
			dow = 7 - NDN;
		} else {
			NDN = (int)((IJD - 2452114) % 7);
			dow = NDN + 1;
		}
		return iDayOfWeek[dow];
	} //JdToDow;
	//-------------------------------------------------------------------
	public static double StrToJdandHours(string str) {
		// Parses text with a year, then up to five integers for month, day, hour, minute and
		// second. Month and day default to 1 and the time fields default to 0. It returns day
		// number plus day fraction, so hour 0 falls exactly on the integer day number.
		int k;
		int imo = 1, iday = 1;
		int ihr = 0, imn = 0, isc = 0;
		double time = 0;
		string spaceCommaColonStr = " ,:";
		string word;
		int[] ymdhms = new int[] { 1, 1, 0, 0, 0
		};
		str.Trim();
		// Tokens are split on spaces, commas and colons, so "2000,1,1 12:00" yields the same
		// numbers as space-separated input.
		TokenServer token = new TokenServer(str, spaceCommaColonStr);
		
		word = token.GetToken();
		// The year is found by this rule: if the first token does not start with 'G', the next two
		// tokens are read, and a token starting with 'G' is then skipped. The token after that is
		// taken as the year.
		if (word[0] != 'G') {
			word = token.GetToken();
			word = token.GetToken();
		}
		if (word[0] == 'G')
			word = token.GetToken();
		if (!word.Equals(string.Empty)) {
			UtilitiesNumber.TryToParseDouble(word, out time);
			word = token.GetToken();
		}
		k = 0;
		// Each further token fills the next slot of ymdhms in order. The input must carry at most
		// five numbers after the year, because the array has five slots.
		while (!word.Equals(string.Empty)) {
			UtilitiesNumber.TryToParseInt(word, out ymdhms[k]);
			word = token.GetToken();
			++k;
		}
		imo = ymdhms[0];
		iday = ymdhms[1];
		ihr = ymdhms[2];
		imn = ymdhms[3];
		isc = ymdhms[4];
		
		double jd = TimeServer.YmdToJd ((int)time, imo, iday);
		
		// Hours, minutes and seconds become a fraction of a day. For example, 12:00:00 gives 0.5,
		// so year 2000, month 1, day 1 at noon returns 2451545.5.
		double fday = (ihr + imn / 60d + isc / 3600d) / 24d;
		
		double time1 = jd + fday;
		
		return time1;
	}//StrToJdandHours;
	//------------------------------------------------------------------
	public static string JdandHoursToStr(double time) {
		string str;
		
		//round JD and get hh mm ss for str
		double fday = time - Math.Floor(time);
		
		// The cast drops the fraction to get the day number. The seconds below come from the
		// fraction split off by Math.Floor.
		long jd = (long)time;
		int[] ymd = new int[3];
		List<int> iDate = TimeServer.JdToYmd (jd);
		ymd [0] = iDate [0];
		ymd [1] = iDate [1];
		ymd [2] = iDate [2];
		
		// The day fraction is rounded to the nearest whole second, then split into hours, minutes
		// and seconds by integer division. For example, 0.5 gives 43200 s, which is 12 0 0. No
		// carry into the date is made, so a fraction within half a second of 1 gives hour 24.
		long lday = (long)(fday * 24d * 3600d + 0.5);
		long ihrs = lday / 3600;
		lday -= ihrs * 3600;
		long imins = lday / 60;
		long isecs = lday - imins * 60;
		
		// Builds a "G" marker followed by unpadded, space-separated year, month, day, hour, minute
		// and second.
		str = "G  " + ymd [0] + " " + ymd [1] + " " + ymd [2] + " " + ihrs + " " + imins + " " + isecs;
		return str;
	}//JdandHoursToStr;
	//------------------------------------------------------------------
	public static List<int> JdandHoursToYmdHms(double jdh) {
		// Returns six ints in the order year, month, day, hour, minute, second. DiffTime and
		// AdjustedTime read these by index.
		long jd = (long)jdh;
		List<int> iDate = TimeServer.JdToYmd (jd);
		double fday = jdh - Math.Floor((double)jd);
		
		// Uses the same rounding to the nearest second as JdandHoursToStr, so any sub-second part
		// of jdh is lost here.
		long lday = (long)(fday * 24d * 3600d + 0.5);
		long ihrs = lday / 3600;
		lday -= ihrs * 3600;
		long imins = lday / 60;
		long isecs = lday - imins * 60;
		
		iDate.Add ((int)ihrs);
		iDate.Add ((int)imins);
		iDate.Add ((int)isecs);
		
		return iDate;
	}//JdandHoursToYmdHms;
	//-----------------------------------
	public static string JdToYmdStr(double time, int timeType) {
		// Formats only the date part of a type code. The time part comes from JdToHmsStr or
		// JdToHmsCStr. Any code without a case returns an empty string. The weekday is computed
		// for every code, even those that never print it.
		string s = string.Empty;
		string[] stmo = {
			"xxx","Jan","Feb","Mar","Apr","May","Jun",
			"Jul","Aug","Sep","Oct","Nov","Dec"
		};
		
		//required by all timeTypes
		long ijccp = (long)time;
		List<int> iDate = TimeServer.JdToYmd (ijccp);
		int iY = iDate [0];
		int iM = iDate [1];
		int iD = iDate [2];
		
		string dow = TimeServer.JdToDow ((long)time);
		
		switch (timeType) {
		case TD_Y:
			s = Convert.ToString (iY);
			break;
		case TD_M_Y:
			s = stmo [iM] + " " + Convert.ToString (iY);
			break;
		case TD_D_M_Y:
		case TD_D_M_Y_H_M_HRS:
		case TD_D_M_Y_H_M_PM:
		case TD_D_M_Y_H_M_S_HRS:
		case TD_D_M_Y_H_M_S_PM:
        case TD_D_M_Y_H_M_S_C_HRS:
        case TD_D_M_Y_H_M_S_C_PM:
			// Days below 10 get a leading space so that dates line up in width. For example,
			// TD_D_M_Y for 2451545 gives " 1 Jan 2000".
			if (iD < 10) {
				s = " " + Convert.ToString (iD) + " " + stmo [iM] + " " + Convert.ToString (iY);
			} else {
				s = Convert.ToString (iD) + " " + stmo [iM] + " " + Convert.ToString (iY);
			}
			break;
		case TD_WD_D_M_Y:
		case TD_WD_D_M_Y_H_M_HRS:
		case TD_WD_D_M_Y_H_M_PM:
		case TD_WD_D_M_Y_H_M_S_HRS:
		case TD_WD_D_M_Y_H_M_S_PM:
        case TD_WD_D_M_Y_H_M_S_C_HRS:
        case TD_WD_D_M_Y_H_M_S_C_PM:
			// Here the padding becomes an extra space after the weekday, as in "Sat  1 Jan 2000",
			// which keeps the width equal to "Sat 10 Jan 2000".
			if (iD < 10) {
				s = dow + "  " + Convert.ToString (iD) + " " + stmo [iM] + " " + Convert.ToString (iY);
			} else {
				s = dow + " " + Convert.ToString (iD) + " " + stmo [iM] + " " + Convert.ToString (iY);
			}
			break;
		}//switch
		
		return s;
	}//JdToYmdStr;
	//--------------
	public static string JdToHmsStr(double time, int timeType) {
		// Formats the time of day held in the fraction of time at whole-second resolution. The
		// centisecond codes 13 to 16 have no case here and return an empty string; JdToHmsCStr
		// formats those.
		string s = string.Empty;
		
		double fday = time - Math.Floor(time);
		// Rounds the fraction to the nearest second, the same way as JdandHoursToYmdHms.
		long lday = (long)(fday * 24d * 3600d + 0.5);
		long ihrs = lday / 3600;
		lday -= ihrs * 3600;
		long imins = lday / 60;
		long isecs = lday - imins * 60;
		
		int iHh = (int)ihrs;
		int iMm = (int)imins;
		int iSs = (int)isecs;
		
		string sHh = Convert.ToString (iHh);
		string sMm = Convert.ToString (iMm);
		string sSs = Convert.ToString (iSs);
		string tod = "pm";
		if (iMm < 10)
			sMm = "0" + sMm;
		if (iSs < 10) {
			sSs = "0" + sSs;
		}
		switch (timeType) {
		case TD_Y:
		case TD_M_Y:
		case TD_D_M_Y:
		case TD_WD_D_M_Y:
            s = string.Empty;
			break;
		case TD_D_M_Y_H_M_HRS:
		case TD_WD_D_M_Y_H_M_HRS:
			if (iHh < 10)
				sHh = "0" + sHh;
			s = sHh + ":" + sMm + " hrs";
			break;
		case TD_D_M_Y_H_M_S_HRS:
		case TD_WD_D_M_Y_H_M_S_HRS:
			if (iHh < 10)
				sHh = "0" + sHh;
			s = sHh + ":" + sMm + ":" + sSs + " hrs";
			break;
		case TD_D_M_Y_H_M_PM:
		case TD_WD_D_M_Y_H_M_PM:
			// In the 12-hour form, hour 0 becomes "12 am", hour 12 stays "12 pm", and later hours
			// drop by 12. Hours 1 to 9 are padded with a space. For example, 13:05 gives " 1:05
			// pm" and 0:07 gives "12:07 am".
			if (iHh == 0)
				sHh = "12";
			if (iHh > 11)
				tod = "pm";
			else
				tod = "am";
			if (iHh > 12) {
				iHh -= 12;
				sHh = Convert.ToString (iHh);
			}
			if (iHh < 10 && iHh > 0)
				sHh = " " + sHh;
			s = sHh + ":" + sMm + " " + tod;
			break;
		case TD_D_M_Y_H_M_S_PM:
		case TD_WD_D_M_Y_H_M_S_PM:
			if (iHh == 0)
				sHh = "12";
			if (iHh > 11)
				tod = "pm";
			else
				tod = "am";
			if (iHh > 12) {
				iHh -= 12;
				sHh = Convert.ToString (iHh);
			}
			if (iHh < 10 && iHh > 0)
				sHh = " " + sHh;
			s = sHh + ":" + sMm + ":" + sSs + " " + tod;
			break;
		}//switch
		return s;
	}//JdToHmsStr;
	//-------------------------------------------------------------------
	//get the difference between two times to nearest yr, mo, day, hr
	//min or sec;  Return the diff. and Time-unit type
	//-------------------
	public static List<int> DiffTime(double t1, double t2) {
		// Gives the difference in the largest calendar field that differs between the two times,
		// not the total elapsed span. The result is always [t1 field minus t2 field, TIU code].
		// Identical times give [0, TIU_SECONDS].
		List<int> tdiff = new List<int>();
		int tuType, td;
		int iD1, iM1, iY1, iHs1, iMs1, iSs1;
		int iD2, iM2, iY2, iHs2, iMs2, iSs2;
		
		List<int> iDate1 = TimeServer.JdandHoursToYmdHms (t1);
		iY1 = iDate1 [0];
		iM1 = iDate1 [1];
		iD1 = iDate1 [2];
		iHs1 = iDate1 [3];
		iMs1 = iDate1 [4];
		iSs1 = iDate1 [5];
		
		List<int> iDate2 = TimeServer.JdandHoursToYmdHms (t2);
		iY2 = iDate2 [0];
		iM2 = iDate2 [1];
		iD2 = iDate2 [2];
		iHs2 = iDate2 [3];
		iMs2 = iDate2 [4];
		iSs2 = iDate2 [5];
		
		// Fields are checked from the largest unit down. For example, one second past midnight
		// starting a new year, set against the last second of the old year, gives [1, TIU_YEARS],
		// even though only seconds apart.
		if (iY1 != iY2) {
			tuType = TIU_YEARS;
			td = iY1 - iY2;
			tdiff.Add (td);
			tdiff.Add (tuType);
			return tdiff;
		}
		if (iM1 != iM2) {
			tuType = TIU_MONTHS;
			td = iM1 - iM2;
			tdiff.Add (td);
			tdiff.Add (tuType);
			return tdiff;
		}
		if (iD1 != iD2) {
			tuType = TIU_DAYS;
			td = iD1 - iD2;
			tdiff.Add (td);
			tdiff.Add (tuType);
			return tdiff;
		}
		if (iHs1 != iHs2) {
			tuType = TIU_HOURS;
			td = iHs1 - iHs2;
			tdiff.Add (td);
			tdiff.Add (tuType);
			return tdiff;
		}
		if (iMs1 != iMs2) {
			tuType = TIU_MINUTES;
			td = iMs1 - iMs2;
			tdiff.Add (td);
			tdiff.Add (tuType);
			return tdiff;
		}
		if (iSs1 != iSs2) {
			tuType = TIU_SECONDS;
			td = iSs1 - iSs2;
			tdiff.Add (td);
			tdiff.Add (tuType);
			return tdiff;
		}
		
		tuType = TIU_SECONDS;
		td = 0;
		
		tdiff.Add (td);
		tdiff.Add (tuType);
		return tdiff;
	}//DiffTime;
	//-------------------------------------------------------------------
	//get the difference between two times to nearest yr, mo, day, hr
	//min, sec or centisecond;  Return the diff. and Time-unit type
	//-------------------
	public static int[] DiffTimeC(DTime t1, DTime t2) {
		// Same field-by-field rule as DiffTime, with centiseconds as the last level. Only slots 0
		// and 1 of the seven-slot array are filled; the rest stay 0. Identical times give [0,
		// TIU_CENTISECONDS].
		int[] tdiff = new int[7];
		int tuType, td;
		int iD1, iM1, iY1, iHs1, iMs1, iSs1, iCs1;
		int iD2, iM2, iY2, iHs2, iMs2, iSs2, iCs2;
		
		int[] iDate1 = TimeServer.JdandHoursToYmdHmsC(t1);
		iY1 = iDate1 [0];
		iM1 = iDate1 [1];
		iD1 = iDate1 [2];
		iHs1 = iDate1 [3];
		iMs1 = iDate1 [4];
		iSs1 = iDate1 [5];
		iCs1 = iDate1 [6];
		
		int[] iDate2 = TimeServer.JdandHoursToYmdHmsC(t2);
		iY2 = iDate2 [0];
		iM2 = iDate2 [1];
		iD2 = iDate2 [2];
		iHs2 = iDate2 [3];
		iMs2 = iDate2 [4];
		iSs2 = iDate2 [5];
		iCs2 = iDate2 [6];
		
		if (iY1 != iY2) {
			tuType = TIU_YEARS;
			td = iY1 - iY2;
			tdiff[0] = td;
			tdiff[1] = tuType;
			return tdiff;
		}
		if (iM1 != iM2) {
			tuType = TIU_MONTHS;
			td = iM1 - iM2;
			tdiff[0] = td;
			tdiff[1] = tuType;
			return tdiff;
		}
		if (iD1 != iD2) {
			tuType = TIU_DAYS;
			td = iD1 - iD2;
			tdiff[0] = td;
			tdiff[1] = tuType;
			return tdiff;
		}
		if (iHs1 != iHs2) {
			tuType = TIU_HOURS;
			td = iHs1 - iHs2;
			tdiff[0] = td;
			tdiff[1] = tuType;
			return tdiff;
		}
		if (iMs1 != iMs2) {
			tuType = TIU_MINUTES;
			td = iMs1 - iMs2;
			tdiff[0] = td;
			tdiff[1] = tuType;
			return tdiff;
		}
		if (iSs1 != iSs2) {
			tuType = TIU_SECONDS;
			td = iSs1 - iSs2;
			tdiff[0] = td;
			tdiff[1] = tuType;
			return tdiff;
		}
		if (iCs1 != iCs2) {
			tuType = TIU_CENTISECONDS;
			td = iCs1 - iCs2;
			tdiff[0] = td;
			tdiff[1] = tuType;
			return tdiff;
		}
		
		tuType = TIU_CENTISECONDS;
		td = 0;
		
		tdiff[0] = td;
		tdiff[1] = tuType;
		return tdiff;
	}//DiffTimeC;
	//-------------------
	public static int CentiSeconds(DTime dtime) {
		// Slot 6 of the split is the centisecond field, from 0 to 99.
		int[] se = TimeServer.JdandHoursToYmdHmsC(dtime);
		return se[6];
	}//CentiSeconds;
	//------------------------------------------------------------------
	public static double AdjustedTime(double time, double inc,
		int timeStepUnit) {
		
		// Steps time by inc units of timeStepUnit and returns a new combined day number plus
		// fraction. A zero step returns the input unchanged, without the rounding to whole seconds
		// done below.
		if (inc == 0.0)
			return (time);
		
		//timeStepUnit: TIU_YEARS, TIU_MONTHS, TIU_DAYS, TIU_HOURS,
		//TIU_MINUTES, TIU_SECONDS. 0,1,2,3,4,5
		
		double a_time;
		int ad, am, ay, ah, ami, asec;
		int dy, mon;
		// Truncating cast. Only the TIU_DAYS branch uses this day number as it stands; year and
		// month steps rebuild it with YmdToJd.
		long jd = (long)time;
		
		List<int> iDate = TimeServer.JdandHoursToYmdHms(time);
		ay = iDate [0];
		am = iDate [1];
		ad = iDate [2];
		ah = iDate [3];
		ami = iDate [4];
		asec = iDate [5];
		// inc is cast to int in every branch, so a step of 2.7 hours moves by 2 hours. An unlisted
		// unit changes nothing, but the result is still rounded to whole seconds.
		switch (timeStepUnit) {
		case TIU_YEARS:
			ay += (int)inc;
			jd = TimeServer.YmdToJd(ay, am, ad);
			break;
		case TIU_MONTHS:
			am += (int)inc;
			if (am > 11 || am < 0) {
				dy = am / 12;
				ay = ay + dy;
				am = am % 12;
			}
			jd = TimeServer.YmdToJd(ay, am, ad);
			break;
		case TIU_DAYS:
			jd = jd + (int)inc;
			break;
		case TIU_HOURS:
			ah = ah + (int)inc;
			// Overflow carries into the day. For example, hour 22 plus 5 gives 27, which becomes 1
			// day and hour 3. In C#, % keeps the sign of the dividend, so 2 plus -5 leaves hour
			// -3. The final sum then subtracts that from the day, landing on 21:00 the previous
			// day.
			if (ah > 23 || ah < 0) {
				dy = ah / 24;
				jd = jd + dy;
				ah = ah % 24;
			}
			break;
		case TIU_MINUTES:
			ami = ami + (int)inc;
			if (ami > 59 || ami < 0) {
				mon = ami / 60;
				ami = ami % 60;
				ah = ah + mon;
				if (ah > 23) {
					dy = ah / 24;
					jd = jd + dy;
					ah = ah % 24;
				}
			}
			break;
		case TIU_SECONDS:
			asec = asec + (int)inc;
			if (asec > 59 || asec < 0) {
				int mi = asec / 60;
				asec %= 60;
				ami += mi;
				if (ami > 59) {
					mon = ami / 60;
					ami %= 60;
					ah += mon;
					if (ah > 23) {
						dy = ah / 24;
						jd += dy;
						ah %= 24;
					}
				}								
			}
			break;
		}
		// Fields are recombined as day number plus fraction of a day. The rounded seconds from the
		// split are used, so sub-second input is dropped.
		a_time = jd + (ah + ami / 60d + asec / 3600d) / 24d;
		return (a_time);
	}//AdjustedTime;
	//---------------------------------------------------------------------
	//	returns the number of intervals given dt = n * interval;
	//---------------------------------------------------------------------
	public static long NumIntervals(double time, double interval,
		int timeStepUnit) {
		//given the difference between two times: time given in julian day
		//convert this time difference to number of intervals, n such that:
		//time/interval is rounded to an integer for different time units.
		//get 'n' wherein we can always get 'dt' with whatever timeStepUnit;
		
		//example:
		//given: two dates within an year such as t1='1721 1 16',t2='1721 8 15'
		//timeStepUnit = 0 or 'TIU_YEARS' or 1 year and interval = 1.  The
		//difference between the two times = 210 JD but rounding a 210 to
		//an integer after evaluating 210/(365.25 * 1) returns a zero.  Time
		//to step through the simulation for the next 'MONTH' and time stays
		//the same.  'dt' CANNOT be evaluated to 'n' or
		//alternately 'n' CANNOT resolve 'dt' to more than an year.  We have
		//to set timeStepUnit = MONTH to allow a meaningful time slicing.
		
		long n = 1;
		// The cast truncates toward zero, and a unit without a case leaves n at 1. For example, a
		// 210-day span with interval 1 in TIU_MONTHS is 210 / 365.25 * 12, about 6.9, which gives
		// 6.
		switch (timeStepUnit) {
		case TIU_YEARS:
			n = (long)(time / (interval * 365.25));
			break;
		case TIU_MONTHS:
			n = (long)(time / 365.25 / (interval / 12.0));
			break;
		case TIU_DAYS:
			n = (long)(time / interval);
			break;
		case TIU_HOURS:
			n = (long)(time * 24 / interval);
			break;
		case TIU_MINUTES:
			n = (long)(time * 24 * 60 / interval);
			break;
		case TIU_SECONDS:
			n = (long)(time * 24 * 60 * 60 / interval);
			break;
		case TIU_CENTISECONDS:
			n = (long)(time * 24 * 60 * 60 * 100 / interval);
			break;
			
		}//switch
		return n;
	}//NumIntervals;
	//------------------
	public static int[] JdandHoursToYmdHmsC(DTime jdh) {
		// Splits a DTime into seven ints in the order year, month, day, hour, minute, second,
		// centisecond. h24 is treated as the fraction of a day and jd as the day number, truncated
		// to int.
		int[] ymdhms = new int[7];
		
		int ijd = (int)jdh.jd;
		List<int> iD = TimeServer.JdToYmd(ijd);
		ymdhms [0] = iD [0];
		ymdhms [1] = iD [1];
		ymdhms [2] = iD [2];
		double h24 = jdh.h24;
		// Counts centiseconds in the day fraction. Math.Round's default rounds exact halves to the
		// even value. For example, h24 = 0.5 gives 4320000 cs, which is 12 h, 0 min, 0 s, 0 cs.
		long hc = (long)Math.Round(h24 * 24d * 3600d * 100d);
		long hr = hc / 360000L;
		hc -= hr * 3600L * 100L;
		long mi = hc / 6000L;
		hc -= mi * 60L * 100L;
		long se = hc / 100L;
		long cs = hc - se * 100L;
		
		ymdhms [3] = (int)hr;
		ymdhms [4] = (int)mi;
		ymdhms [5] = (int)se;
		ymdhms [6] = (int)cs;
		return ymdhms;
	}//JdandHoursToYmdHmsC;
	//----------------------------------------------------------------------
	public static DTime AdjustedTimeC(DTime dtime, double inc,
		int timeStepUnit) {
		// A zero step returns a new DTime built from dtime, not dtime itself, so a caller never
		// holds the same object it passed in.
		if (inc == 0.0)
			return new DTime(dtime);
		
		int jd = (int)dtime.jd;
		// Math.Floor rounds toward negative infinity. For example, a step of 1.9 becomes 1, and
		// -0.5 becomes -1.
		int iinc = (int)Math.Floor(inc);
		
		// Same field-carrying scheme as AdjustedTime, working on the centisecond split. Carries
		// use subtraction of whole multiples instead of %, which gives the same signed remainders.
		int[] iD = TimeServer.JdandHoursToYmdHmsC(dtime);
		int iy = iD [0];
		int im = iD [1];
		int id = iD [2];
		int ih = iD [3];
		int imi = iD [4];
		int is_ = iD [5];
		int ic = iD [6];
		
		if (timeStepUnit == TIU_YEARS) {
			iy += iinc;
			jd = (int)TimeServer.YmdToJd(iy, im, id);
		} else if (timeStepUnit == TIU_MONTHS) {
			im += iinc;
			if (im > 11 || im < 0) {
				int idy = im / 12;
				iy += idy;
				im -= (idy * 12);
			}
			jd = (int)TimeServer.YmdToJd(iy, im, id);
			
		} else if (timeStepUnit == TIU_DAYS) {
			jd = jd + iinc;
			
		} else if (timeStepUnit == TIU_HOURS) {
			ih += iinc;
			// For example, hour 20 plus 30 gives 50, which becomes 2 days and hour 2.
			if (ih > 23 || ih < 0) {
				int idy = ih / 24;
				jd += idy;
				ih -= (idy * 24);
			}
			
		} else if (timeStepUnit == TIU_MINUTES) {
			imi += iinc;
			if (imi > 59 || imi < 0) {
				int imo = imi / 60;
				imi -= imo * 60;
				ih += imo;
				if (ih > 23) {
					int idy = ih / 24;
					jd += idy;
					ih -= (idy * 24);
				}
			}
		} else if (timeStepUnit == TIU_SECONDS) {
			is_ += iinc;
			if (is_ > 59 || is_ < 0) {
				int imo = is_ / 60;
				is_ -= imo * 60;
				imi += imo;
				if (imi > 59) {
					int imos = imi / 60;
					imi -= imos * 60;
					ih += imos;
					if (ih > 23) {
						int idy = ih / 24;
						jd += idy;
						ih -= (idy * 24);
					}
				}
				
			}
			
		} else if (timeStepUnit == TIU_CENTISECONDS) {
			ic += iinc;
			if (ic > 99 || ic < 0) {
				int ios = ic / 100;
				ic -= ios * 100;
				is_ += ios;
				if (is_ > 59 || is_ < 0) {
					int imo = is_ / 60;
					is_ -= imo * 60;
					imi += imo;
					if (imi > 59) {
						int imos = imi / 60;
						imi -= imos * 60;
						ih += imos;
						if (ih > 23) {
							int idy = ih / 24;
							jd += idy;
							ih -= (idy * 24);
						}
					}
					
				}
				
			}
			
		}
		// The result keeps the day number and the rebuilt day fraction apart in a new DTime. The
		// centisecond field returns to the fraction through ic / 360000 of an hour.
		double aJD = jd;
		double a24 = (ih + imi / 60d + is_ / 3600d + ic / 360000.0) / 24d;
		
		DTime dtimet = new DTime(aJD, a24);
		return dtimet;
	}//AdjustedTimeC;
	//----------------------------------------------------------------------
	//returns true if ts1 time is greater than ts2 time;
	//----------------------------------------------------------------------
	public static bool GreaterThanTimeStamp(string timestamp1, string timestamp2) {
		// Both strings are parsed into DTime values by TimeStamp, then compared with GreaterThan.
		DTime t1 = new TimeStamp(timestamp1).getTime();
		DTime t2 = new TimeStamp(timestamp2).getTime();
		return GreaterThan(t1, t2);
	}//GreaterThanTimeStamp;
	//----------------------------------------------------------------------
	public static bool GreaterThan(DTime t1, DTime t2) {
		// Compares the day number first and the day fraction only on a tie, so equal times return
		// false.
		double jd1 = t1.jd;
		double h24_1 = t1.h24;
		double jd2 = t2.jd;
		double h24_2 = t2.h24;
		if (jd1 < jd2)
			return (false);
		if (jd1 > jd2)
			return (true);
		if (h24_1 <= h24_2)
			return (false);
		else
			return (true);
	}//GreaterThan;
	//----------------------------------------------------------------------
	public static bool LessThan(DTime t1, DTime t2) {
		// Mirror of GreaterThan, with equal times also returning false. Both comparisons assume
		// h24 is a fraction within one day.
		double jd1 = t1.jd;
		double h24_1 = t1.h24;
		double jd2 = t2.jd;
		double h24_2 = t2.h24;
		if (jd1 < jd2)
			return (true);
		if (jd1 > jd2)
			return (false);
		if (h24_1 < h24_2)
			return (true);
		else
			return (false);
	}//LessThan;
	//----------------------------------------------------------------------
	public static double Subtract(DTime t1, DTime t2) {
		double d;
		// Returns t1 minus t2 in days, borrowing a day when the fraction goes negative. For
		// example, (10, 0.25) minus (8, 0.75) gives a fraction of -0.5, which becomes 0.5 with 1
		// day borrowed, for a result of 1.5.
		double hr24 = t1.h24 - t2.h24;
		if (hr24 < 0) {
			hr24 += 1;
			d = 1;
		} else
			d = 0;
		double jd = t1.jd - t2.jd - d;
		double dt = jd + hr24;
		return dt;
	}//Subtract;
	//---------------------------------------------------------------------
	public static bool IsBetween(DTime timeD, DTime startTime, DTime endTime) {
		bool flag = false;
		// Inclusive at both ends: a time equal to startTime or to endTime counts as between.
		if (!LessThan(timeD, startTime) && (!GreaterThan(timeD, endTime)))
			flag = true;
		return flag;
	}//IsBetween;
	//----------------------------------------------------------------------
	public static bool EqualTo(DTime t1, DTime t2) {
		double jd1 = t1.jd;
		double h24_1 = t1.h24;
		double jd2 = t2.jd;
		double h24_2 = t2.h24;
		// Exact floating-point equality of both parts, with no tolerance.
		if (jd1 == jd2 && h24_1 == h24_2)
			return (true);
		return (false);
	}//EqualTo;
	//---------------------------------------------------------------- AddDays
	//Given starting time, t1, and an increment, dt2, this method returns
	//the ending time, t2;
	public static DTime AddDays(DTime t1, double dt2) {
		// Splits dt2 into whole days (floor) and a fraction, carrying one day when the fractions
		// add up past 1. For example, (100, 0.75) plus 1.5 gives 100 + 1 + 1 = 102 with fraction
		// 0.25. For a negative dt2 of -0.25, the floor is -1 and the fraction is 0.75.
		double d_days = Math.Floor(dt2);
		double dt2_h = dt2 - d_days;
		double h24d = t1.h24 + dt2_h;
		double d;
		if (h24d >= 1d) {
			h24d -= 1;
			d = 1;
		} else
			d = 0;
		double jdd = t1.jd + d_days + d;
		double d24d = h24d;
		
		DTime jdh = new DTime(jdd, d24d);
		return jdh;
	}//AddDays
	
	//---------------------------------------------------------------
	//Given starting t1, an increment, dt_secs in seconds, this method
	//returns the ending time, t2
	public static DTime AddSeconds(DTime t1, double dt_secs) {
		// AdjustedTimeC floors the increment, so only whole seconds are added.
		DTime t2 = AdjustedTimeC(t1, dt_secs, TIU_SECONDS);
		return t2;
	}
	
	#region DurationInSeconds
	//-------------------
	public static long DurationInSeconds(DTime t1, DTime t2) {
		// Returns t2 minus t1 in whole seconds, using only the hour, minute and second fields.
		// Centiseconds are ignored, and the day gap comes from the truncated jd values.
		int i1 = (int)t1.jd;
		int i2 = (int)t2.jd;
		int d = i2 - i1;
		
		int[] iDate1 = TimeServer.JdandHoursToYmdHmsC(t1);
		int iHs1 = iDate1 [3];
		int iMs1 = iDate1 [4];
		int iSs1 = iDate1 [5];
		long tSecs1 = iHs1 * 3600 + iMs1 * 60 + iSs1;
		
		int[] iDate2 = TimeServer.JdandHoursToYmdHmsC(t2);
		int iHs2 = iDate2 [3];
		int iMs2 = iDate2 [4];
		int iSs2 = iDate2 [5];
		long tSecs2 = iHs2 * 3600 + iMs2 * 60 + iSs2;
		
		// Borrows a day when t1's time of day is later than t2's. For example, day 10 at 23:00 to
		// day 11 at 01:00 gives d = 0 and 90000 - 82800 = 7200 s.
		if (tSecs1 > tSecs2) {
			d = d - 1;
			tSecs2 = tSecs2 + 86400;
		}
		long sec = d * 24 * 3600 + tSecs2 - tSecs1;
		return sec;
	}//DurationInSeconds;
	//-------------------
	#endregion
	public static double DurationInDSeconds(DTime t1, DTime t2) {
		// Same borrow scheme as DurationInSeconds, with the centisecond field added as hundredths
		// of a second, so the result can hold fractions.
		int i1 = (int)t1.jd;
		int i2 = (int)t2.jd;
		int d = i2 - i1;
		
		int[] iDate1 = TimeServer.JdandHoursToYmdHmsC(t1);
		int iHs1 = iDate1[3];
		int iMs1 = iDate1[4];
		int iSs1 = iDate1[5];
		int iCs1 = iDate1[6];
		double tSecs1 = iHs1 * 3600 + iMs1 * 60 + iSs1 + iCs1 / 100d;
		
		int[] iDate2 = TimeServer.JdandHoursToYmdHmsC(t2);
		int iHs2 = iDate2[3];
		int iMs2 = iDate2[4];
		int iSs2 = iDate2[5];
		int iCs2 = iDate2[6];
		double tSecs2 = iHs2 * 3600 + iMs2 * 60 + iSs2 + iCs2 / 100d;
		
		if (tSecs1 > tSecs2) {
			d = d - 1;
			tSecs2 = tSecs2 + 86400;
		}
		double sec = d * 24 * 3600 + tSecs2 - tSecs1;
		return sec;
	}//DurationInDSeconds;
	//-------------------
	#region TimeEvaluator
	//-------------------
	public static int GetTIUCode(string stiu) {
		// Matching ignores case and surrounding spaces and accepts singular or plural forms. Any
		// other text maps to TIU_SECONDS.
		string s = (stiu.ToLower()).Trim();
		int iTIU = 0;
		
		if (s.Equals("year") || s.Equals("years")) {
			iTIU = TIU_YEARS;
		} else if (s.Equals("month") || s.Equals("months")) {
			iTIU = TIU_MONTHS;
		} else if (s.Equals("day") || s.Equals("days")) {
			iTIU = TIU_DAYS;
		} else if (s.Equals("hour") || s.Equals("hours")) {
			iTIU = TIU_HOURS;
		} else if (s.Equals("minute") || s.Equals("minutes")) {
			iTIU = TIU_MINUTES;
		} else if (s.Equals("second") || s.Equals("seconds")) {
			iTIU = TIU_SECONDS;
		} else if (s.Equals("centisecond") || s.Equals("centiseconds")) {
			iTIU = TIU_CENTISECONDS;
		} else
			iTIU = TIU_SECONDS;
		return iTIU;
	}//GetTIUCode;
	//-------------
	public static int GetTDCode(string std) {
		// Matching is on the upper-cased, trimmed constant name. Any unrecognised text maps to
		// TD_D_M_Y_H_M_S_C_PM.
		string s = (std.ToUpper()).Trim();
		int iTD = 0;
		if (s.Equals("TD_Y")) {
			iTD = TD_Y;
		} else if (s.Equals("TD_M_Y")) {
			iTD = TD_M_Y;
		} else if (s.Equals("TD_D_M_Y")) {
			iTD = TD_D_M_Y;
		} else if (s.Equals("TD_WD_D_M_Y")) {
			iTD = TD_WD_D_M_Y;
		} else if (s.Equals("TD_D_M_Y_H_M_HRS")) {
			iTD = TD_D_M_Y_H_M_HRS;
		} else if (s.Equals("TD_WD_D_M_Y_H_M_HRS")) {
			iTD = TD_WD_D_M_Y_H_M_HRS;
		} else if (s.Equals("TD_D_M_Y_H_M_PM")) {
			iTD = TD_D_M_Y_H_M_PM;
		} else if (s.Equals("TD_WD_D_M_Y_H_M_PM")) {
			iTD = TD_WD_D_M_Y_H_M_PM;
		} else if (s.Equals("TD_D_M_Y_H_M_S_HRS")) {
			iTD = TD_D_M_Y_H_M_S_HRS;
		} else if (s.Equals("TD_WD_D_M_Y_H_M_S_HRS")) {
			iTD = TD_WD_D_M_Y_H_M_S_HRS;
		} else if (s.Equals("TD_D_M_Y_H_M_S_PM")) {
			iTD = TD_D_M_Y_H_M_S_PM;
		} else if (s.Equals("TD_WD_D_M_Y_H_M_S_PM")) {
			iTD = TD_WD_D_M_Y_H_M_S_PM;
		} else if (s.Equals("TD_D_M_Y_H_M_S_C_HRS")) {
			iTD = TD_D_M_Y_H_M_S_C_HRS;
		} else if (s.Equals("TD_WD_D_M_Y_H_M_S_C_HRS")) {
			iTD = TD_WD_D_M_Y_H_M_S_C_HRS;
		} else if (s.Equals("TD_D_M_Y_H_M_S_C_PM")) {
			iTD = TD_D_M_Y_H_M_S_C_PM;
		} else if (s.Equals("TD_WD_D_M_Y_H_M_S_C_PM")) {
			iTD = TD_WD_D_M_Y_H_M_S_C_PM;
		} else
			iTD = TD_D_M_Y_H_M_S_C_PM;
		return iTD;
	}//GetTDCode;
	//-----
	#endregion
	#region DayOfWeek
	//-------------------
	public static string StrGetDOW(string svalue) {
		//question:does arg contain dow as string
		if (svalue.Contains("Sun")) {
			// Day masks are seven characters, with Monday in the first position and Sunday in the
			// last. The checks are case-sensitive substring tests run in order from Sun to Sat, so
			// the first abbreviation found wins. Text with none of them gives all zeros.
			return ("0000001");
		}
		if (svalue.Contains("Mon")) {
			return ("1000000");
		}
		if (svalue.Contains("Tue")) {
			return ("0100000");
		}
		if (svalue.Contains("Wed")) {
			return ("0010000");
		}
		if (svalue.Contains("Thu")) {
			return ("0001000");
		}
		if (svalue.Contains("Fri")) {
			return ("0000100");
		}
		if (svalue.Contains("Sat")) {
			return ("0000010");
		}
		return ("0000000");
	}//strGetDOW;
	//--------
	public static string DOWGetFullStr(string svalue) {
		// Inverse of StrGetDOW, checking each single-bit mask from Sunday to Monday. Any string
		// containing none of them gives "[unknown]".
		if (svalue.Contains("0000001")) {
			return ("Sunday");
		}
		if (svalue.Contains("0000010")) {
			return ("Saturday");
		}
		if (svalue.Contains("0000100")) {
			return ("Friday");
		}
		if (svalue.Contains("0001000")) {
			return ("Thursday");
		}
		if (svalue.Contains("0010000")) {
			return ("Wednesday");
		}
		if (svalue.Contains("0100000")) {
			return ("Tuesday");
		}
		if (svalue.Contains("1000000")) {
			return ("Monday");
		}
		return ("[unknown]");
	}//dowGetFullStr;
	//-----
	#endregion	
	public static string JdToHmsCStr(double h24, int timeType) {
		
		// Takes only a day fraction and rounds it to the nearest centisecond by adding 0.5 before
		// truncating. This differs from the Math.Round used in JdandHoursToYmdHmsC for exact
		// halves. For example, 0.75 gives 6480000 cs, which is 18:00:00:00.
		long hc = (long)(h24 * 24d * 3600d * 100d + 0.5);
		
		long hr = hc / 360000L;
		hc -= hr * 3600L * 100L;
		long mi = hc / 6000L;
		hc -= mi * 60L * 100L;
		long se = hc / 100L;
		long cs = hc - se * 100L;
		
		int iHh = (int)hr;
		int iMm = (int)mi;
		int iSs = (int)se;
		int iCs = (int)cs;
		
		string sHh = Convert.ToString(iHh);
		string sMm = Convert.ToString(iMm);
		string sSs = Convert.ToString(iSs);
		string sCs = Convert.ToString(iCs);
		string tod = "pm";
		string s = string.Empty;
		if (iMm < 10)
			sMm = "0" + sMm;
		if (iSs < 10) {
			sSs = "0" + sSs;
		}
		if (iCs < 10) {
			sCs = "0" + sCs;
		}
		// Handles every TD code. The date-only codes give an empty string. The centisecond codes
		// add a two-digit ":cc" field after the seconds.
		switch (timeType) {
		case TD_Y:
		case TD_M_Y:
		case TD_D_M_Y:
		case TD_WD_D_M_Y:
			s = string.Empty;
			break;
		case TD_D_M_Y_H_M_HRS:
		case TD_WD_D_M_Y_H_M_HRS:
			if (iHh < 10)
				sHh = "0" + sHh;
			s = sHh + ":" + sMm + " hrs";
			break;
		case TD_D_M_Y_H_M_S_HRS:
		case TD_WD_D_M_Y_H_M_S_HRS:
			if (iHh < 10)
				sHh = "0" + sHh;
			s = sHh + ":" + sMm + ":" + sSs + " hrs";
			break;
		case TD_D_M_Y_H_M_PM:
		case TD_WD_D_M_Y_H_M_PM:
			if (iHh == 0)
				sHh = "12";
			if (iHh > 11)
				tod = "pm";
			else
				tod = "am";
			if (iHh > 12) {
				iHh -= 12;
				sHh = string.Empty + iHh;
			}
			if (iHh < 10 && iHh > 0)
				sHh = " " + sHh;
			s = sHh + ":" + sMm + " " + tod;
			break;
		case TD_D_M_Y_H_M_S_PM:
		case TD_WD_D_M_Y_H_M_S_PM:
			if (iHh == 0)
				sHh = "12";
			if (iHh > 11)
				tod = "pm";
			else
				tod = "am";
			if (iHh > 12) {
				iHh -= 12;
				sHh = string.Empty + iHh;
			}
			if (iHh < 10 && iHh > 0)
				sHh = " " + sHh;
			s = sHh + ":" + sMm + ":" + sSs + " " + tod;
			break;
		// For example, 0.75 gives "18:00:00:00 hrs" here. The PM branch below turns it into "
		// 6:00:00:00 pm".
		case TD_D_M_Y_H_M_S_C_HRS:
		case TD_WD_D_M_Y_H_M_S_C_HRS:
			if (iHh < 10)
				sHh = "0" + sHh;
			s = sHh + ":" + sMm + ":" + sSs + ":" + sCs + " hrs";
			break;
		case TD_D_M_Y_H_M_S_C_PM:
		case TD_WD_D_M_Y_H_M_S_C_PM:
			if (iHh == 0)
				sHh = "12";
			if (iHh > 11) { 
				tod = "pm";
			} else {
				tod = "am";
			}
			if (iHh > 12) {
				iHh -= 12;
				sHh = string.Empty + iHh;
			}
			if (iHh < 10 && iHh > 0) {
				sHh = " " + sHh;
			}
			s = sHh + ":" + sMm + ":" + sSs + ":" + sCs + " " + tod;
			break;
		}
		return s;
	}//JdToHmsCStr;
}
