/*
 * Turns comma-separated id lists, such as "1,3-5", into unsigned id lists and removes the excluded
 * ids from the included ones.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace PolicyExecutor
{
	public class AuditTemplateHelper
	{
		/// <summary>
		/// Example: include "1,3-5" and exclude "4" give IncludeIds {1,3,5} and ExcludeIds {4}.
		/// Remove deletes only one occurrence, which suffices because both lists are already
		/// distinct.
		/// </summary>
		public static IdWrapper CalculateIds(string includeIds, string excludeIds)
		{
			IList<uint> includeOidList = CalcualteIdsFromString(includeIds);
			IList<uint> excludeOidList = CalcualteIdsFromString(excludeIds);
			foreach (uint oid in excludeOidList)
			{
				includeOidList.Remove(oid);
			}
			return new IdWrapper(includeOidList, excludeOidList);
		}

		private static IList<uint> CalcualteIdsFromString(string idsToParse)
		{
			// A null value is not an error. The user may not want to include or exclude anything.
			if (string.IsNullOrEmpty(idsToParse))
			{
				return new List<uint>();
			}
			IList<uint> list = new List<uint>();
			foreach (string idString in idsToParse.Split(','))
			{
				// Check for a range first.
				if (idString.Contains("-"))
				{
					string[] splitString = idString.Split('-');
					if (splitString.Length != 2)
					{
						throw new Exception(string.Format("Invalid range: {0}.", idString));
					}
					uint low;
					if (!uint.TryParse(splitString[0], out low))
					{
						throw new Exception(string.Format("Low value could not be parsed. low:{0}", low));
					}

					uint high;
					if (!uint.TryParse(splitString[1], out high))
					{
						throw new Exception(string.Format("High value could not be parsed. high:{0}", high));
					}

					// Equal bounds such as "3-3" are rejected; a single id must be written without
					// a hyphen.
					if (low >= high)
					{
						throw new Exception(string.Format("Invalid range. Low must be less than high. {0}, {1}.", low, high));
					}

					// Inclusive of low and high.
					while (low <= high)
					{
						list.Add(low);
						low++;
					}
				}
				else
				{
					uint outInt;
					if (!uint.TryParse(idString, out outInt))
					{
						throw new Exception(string.Format("IncludeId could not be parsed. includeId:{0}", outInt));
					}

					if (!list.Contains(outInt))
					{
						list.Add(outInt);
					}
				}
			}
			// Ranges add ids without the Contains check, so overlaps such as "2,1-3" are
			// deduplicated here.
			return list.Distinct().ToList();
		}

		/// <summary>
		/// Carries the final include list with exclusions applied, alongside the parsed exclude
		/// list.
		/// </summary>
		public class IdWrapper
		{
			public IdWrapper(IEnumerable<uint> includeIds, IEnumerable<uint> excludeIds)
			{
				IncludeIds = includeIds;
				ExcludeIds = excludeIds;
			}

			public IEnumerable<uint> IncludeIds { get; set; }
			public IEnumerable<uint> ExcludeIds { get; set; }
		}
	}
}
