/*
 * Gathers optional demographic and contact values into a Hashtable keyed by ParameterNames and
 * passes it to Tracker.Track for the Primary endpoint. The three Send overloads all feed
 * SendParameters, filling the fields they do not take with null. A call that produces no entries
 * is logged as an error instead of being tracked.
 */
using System.Collections;

using UnityEngine;
using Hud;

namespace Networking
{
	public class TargetingRequest
	{
		public enum Gender
		{
			Unspecified,
			Male,
			Female
		}
		/// <summary>
		/// Logs user data with the gender, birth year and age request.
		/// </summary>
		/// <param name="gender">
		/// If gender is unspecified, gender does not log.
		/// </param>
		/// <param name="birthYear">
		/// If birth year is set to null or zero, birthyear will not log.
		/// </param>
		/// <param name="age">
		/// If age is set to null, age will not log.
		/// </param>
		public void Send(Gender gender, int? birthYear, int? age)
		{
			// In this shortest overload every contact field is null, so only gender, birthYear and
			// age can add entries.
			SendParameters(gender, birthYear, age,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null);
		}
		
		public void Send(Gender gender, int? birthYear, int? age, string firstName, string lastName, string emailAddress, string title, string license, string telephone, string telephone2, string labels)
		{
			// In this middle overload telephone3 through country stay null, while labels is still
			// passed through.
			SendParameters(gender, birthYear, age, firstName,lastName,emailAddress,title, license, telephone, telephone2,null,null,null,null,null,null,null,labels);
		}
			
		public void Send(Gender gender, int? birthYear, int? age, string firstName, string lastName, string emailAddress, string title, string license, string telephone, string telephone2, string telephone3, string telephone4, string fax, string city, string state, string zip, string country, string labels)
		{
			SendParameters(gender,birthYear,age,firstName,lastName,emailAddress,title, license, telephone, telephone2, telephone3, telephone4, fax, city, state, zip, country, labels);
		}
		
		private void SendParameters(Gender gender, int? birthYear, int? age, string firstName, string lastName, string emailAddress, string title, string license, string telephone, string telephone2, string telephone3, string telephone4, string fax, string city, string state, string zip, string country, string labels)
		{
			// Hashtable.Add throws on a repeated key, so each ParameterNames entry used below must
			// map to a distinct string.
			Hashtable trackParams = new Hashtable();

			// Gender is stored as the char 'M' or 'F', not a string, and Unspecified adds nothing.
			if(gender == Gender.Male)
				trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Gender], 'M');
			else if(gender == Gender.Female)
				trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Gender], 'F');

			// A birth year of zero is skipped like null, but an age of 0 is still sent. Both are
			// stored as their decimal strings.
			if(birthYear.HasValue && birthYear.Value != 0)
				trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.BirthYear], birthYear.ToString());

			if(age.HasValue)
				trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Age], age.ToString());
		
			// Only null skips a string field, so an empty string is still added as an empty value.
			if (firstName != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.FirstName], firstName);
			if (lastName != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.LastName], lastName);
			if (emailAddress != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.EmailAddress], emailAddress);
			if (title != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Title], title);
			if (license != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.License], license);
			if (telephone != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Telephone], telephone);
			if (telephone2 != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Telephone2], telephone2);
			if (telephone3 != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Telephone3], telephone3);
			if (telephone4 != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Telephone4], telephone4);
            if (fax != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Fax], fax);
			if (city != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.City], city);
            if (state != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.State], state);
			if (zip != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Zip], zip);
			if (country != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Country], country);
			if (labels != null)
                trackParams.Add(ParameterNames.Names[ParameterNames.ParameterName.Labels], labels);
			
			// For example, Send(Gender.Unspecified, 0, null) builds an empty table, logs
			// MESSAGE_NO_TARGETING_PARAMS and tracks nothing. Send(Gender.Female, null, 25) sends
			// two entries.
			if(trackParams.Count == 0) {
				HostContext.LogError(Constants.MESSAGE_NO_TARGETING_PARAMS);
				return;
			}
			
			Tracker.Track(trackParams, ApiClient.EndpointKind.Primary, false);
		}
	}
}
