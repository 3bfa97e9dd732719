/*
 * Splits tab-separated text into rows of trimmed cells; parseResource first fetches the text
 * through a StringCache under a "Config/" prefix. A cell opening with a double quote runs to the
 * next quote and may hold tabs or newlines; any other cell ends at a tab or newline, and a newline
 * or end of input closes the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TSVParser
{
  public static TSVParser parser = new TSVParser();
  private StringCache configCache = new StringCache();
  public IEnumerable<string[]> parse(string input)
  {
    List<string[]> result = new List<string[]>();

    int i = 0;
    int n = input.Length;
    var current = new List<string>();
    while (i < n)
    {
      bool quoted = input[i] == '"';

      if (quoted)
        i++;
      int end = quoted ? wordEnd(input, i, '"') : wordEnd(input, i, '\t', '\n');

      current.Add(input.Substring(i, end - i));

      // Steps past the closing quote so the row-end test reads the next character; an unclosed
      // quote lands past the end, which closes the row.
      if (quoted)
        end++;

      if (isRowEnd(input, end))
      {
        result.Add(current.Select(v => v.Trim()).ToArray());
        current = new List<string>();
      }

      i = end + 1;
    }
    // Flushes a row cut off by a trailing tab, as in "a\tb\t".
    if (current.Count() > 0)
      result.Add(current.Select(v => v.Trim()).ToArray());
    return result;
  }

  private int wordEnd(string input, int start, char stop)
  {
    int n = input.Length;

    for (int i = start; i < n; ++i)
    {
      if (input[i] == stop)
        return i;
    }

    return n;
  }

  private int wordEnd(string input, int start, char stop1, char stop2)
  {
    int n = input.Length;

    for (int i = start; i < n; ++i)
    {
      char c = input[i];
      if (c == stop1 || c == stop2)
        return i;
    }

    return n;
  }

  private bool isRowEnd(string input, int index)
  {
    return index >= input.Length || input[index] == '\n';
  }

  private string loadResource(string name)
  {
    return configCache.Get("Config/" + name);
  }

  public IEnumerable<string[]> parseResource(string name)
  {
    return parse(loadResource(name));
  }

  public static void test()
  {
    var content = parser.parseResource("ingredients")
      .Skip(1);

    foreach (var row in content)
      Debug.Log("tsv row: " + string.Join("\t", row));
  }
}
