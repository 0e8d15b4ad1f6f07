using System.Collections.Generic;
using UnityEngine;

// The shirt names and numbers of two teams, from the text asset "NamesAndNumbers": one row per team, "Team,Name,Name,...".
// The numbers run from 2 in row order; a team without a row gets no names.
public static class NamesAndNumbers
{
    const int PLAYERS = 10;
    const int FIRST_NUMBER = 2;

    public struct NamesAndNumbersData
    {
        public string[] TeamANames;
        public string[] TeamBNames;
        public int[] TeamANumbers;
        public int[] TeamBNumbers;
    }

    static Dictionary<string, string[]> s_names;

    public static NamesAndNumbersData GetNamesAndNumbers(string teamA, string teamB)
    {
        return new NamesAndNumbersData
        {
            TeamANames = GetNames(teamA),
            TeamBNames = GetNames(teamB),
            TeamANumbers = GetNumbers(),
            TeamBNumbers = GetNumbers()
        };
    }

    static string[] GetNames(string team)
    {
        if (s_names == null)
        {
            s_names = new Dictionary<string, string[]>();
            foreach (string row in Resources.Load<TextAsset>("NamesAndNumbers").text.Split(new[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                string[] columns = CSVReader.SplitCsvLine(row);
                string[] names = new string[PLAYERS];
                for (int i = 0; i < PLAYERS; i++)
                    names[i] = i + 1 < columns.Length ? columns[i + 1] : string.Empty;
                s_names[columns[0]] = names;
            }
        }
        string[] found;
        return s_names.TryGetValue(team, out found) ? found : new string[PLAYERS];
    }

    static int[] GetNumbers()
    {
        int[] numbers = new int[PLAYERS];
        for (int i = 0; i < PLAYERS; i++)
            numbers[i] = FIRST_NUMBER + i;
        return numbers;
    }
}
