using System;
using System.Collections.Generic;
using α=object;

namespace Life.Unity.Model
{
  /// <summary>
  /// A string-keyed set of values. Reading a missing key gives null, the same as a key stored with
  /// null, so use Contains to tell them apart. A null key throws from the dictionary.
  /// </summary>
  [System.Reflection.Obfuscation(Exclude=true)]
  public sealed class ViewCustomDataSet:System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<System.String,α>>
  {
    /// @~english
    /// Accessor for a key in the custom set data. A key is supposed to be unique.
    /// @~french
    /// Accesseur pour une clef dans l'ensemble perssonalisé de données. Une clef est supposé unique.
    /// @~
    public α this[System.String key] {get {return dict.ContainsKey(key)?dict[key]:null;} set {if (dict.ContainsKey(key)) dict[key]=value; else dict.Add(key,value);}}

    /// @~english
    /// Adds or replaces a value for a key. Takes two elements because a key is unique it will erase another value.
    /// @~french
    /// Ajoute ou remplace une valeur pour une clef. Prend deux élément car une clef est unique son élément présent sera effacé.
    /// @~
    public void Add(System.String name,α value) {this[name]=value;}

    /// @~english
    /// @returns The value at this key.
    /// @~french 
    /// @returns La valeur a cette clef.
    /// @~
    public α GetValue (System.String key) {return this[key];}

    /// @~english
    /// @returns True if contains this key.
    /// @~french 
    /// @returns Vrai si cotient cette clef.
    /// @~
    public bool Contains(System.String key) {return this.dict.ContainsKey(key);}
    /// @~english
    /// @returns Total amount of elements in the custom set.
    /// @~french 
    /// @returns Nombre total d'éléments dans l'ensemble personalisé.
    /// @~
    public int Count {get{return dict.Count;}}
    /// <summary>
    /// Both interface enumerators forward to the public GetEnumerator, so every foreach walks the
    /// dictionary. Changing the set during enumeration throws.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator(){return this.GetEnumerator();}
    System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<System.String,α>> System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<System.String,α>>.GetEnumerator(){return this.GetEnumerator();}
    /// @~english
    /// Get the class's enumerator GetEnumerator.
    /// @~french
    /// Obtient l'énumérateur de la classe, GetEnumerator.
    /// @~
    public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<System.String,α>> GetEnumerator() {return this.dict.GetEnumerator();}
    public void Dump()
    {
      foreach (var k in dict) {}
    }

    /// <summary>
    /// The dictionary does not guarantee any order when enumerating.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<System.String,α> dict = new System.Collections.Generic.Dictionary<System.String,α>();
  }
}
