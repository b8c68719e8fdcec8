namespace Networking
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Names of the tracking parameters. Each name is its enum member's name.
    /// </summary>
    public static class ParameterNames
    {
        public enum ParameterName
        {
            ClientId,
            DeviceId,
            EngineVersion,
            Gender,
            BirthYear,
            Age,
            FirstName,
            LastName,
            EmailAddress,
            Title,
            License,
            Telephone,
            Telephone2,
            Telephone3,
            Telephone4,
            Fax,
            City,
            State,
            Zip,
            Country,
            Labels
        }

        public static readonly IDictionary<ParameterName, string> Names = CreateNames();

        static IDictionary<ParameterName, string> CreateNames()
        {
            Dictionary<ParameterName, string> names = new Dictionary<ParameterName, string>();
            foreach (ParameterName name in Enum.GetValues(typeof(ParameterName)))
                names.Add(name, name.ToString());
            return names;
        }
    }
}
