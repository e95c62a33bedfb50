// Stand-in for the SimpleJSON script (not served by NuGet): a small JSON parser with the members ApiController reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key] => JSONNull.Nulo;
        public virtual string Value => "";
        public virtual bool IsNull => false;
        public double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        public float AsFloat => (float)AsDouble;
        public int AsInt => (int)AsDouble;
        public short AsShort => (short)AsDouble;
        /// <summary>
        /// A JSONNull, which this stub also returns for every missing key, has the Value "null", so
        /// AsBool gives true here, unlike SimpleJSON, whose JSONNull returns false.
        /// </summary>
        public bool AsBool => bool.TryParse(Value, out bool b) ? b : !string.IsNullOrEmpty(Value);
        public JSONArray AsArray => this as JSONArray;

        public static implicit operator string(JSONNode node) => node == null ? null : node.Value;
        public static bool operator ==(JSONNode a, object b) => b is null ? a is null || a.IsNull : ReferenceEquals(a, b);
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => Value;
    }

    public class JSONObject : JSONNode
    {
        readonly Dictionary<string, JSONNode> campos = new Dictionary<string, JSONNode>();
        /// <summary>
        /// A missing key yields the one shared JSONNull here, while SimpleJSON returns a
        /// placeholder node that can be assigned into.
        /// </summary>
        public override JSONNode this[string key] => campos.TryGetValue(key, out JSONNode n) ? n : JSONNull.Nulo;
        internal void Agregar(string key, JSONNode n) => campos[key] = n;
    }

    public class JSONArray : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal readonly List<JSONNode> elementos = new List<JSONNode>();
        public int Count => elementos.Count;
        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (JSONNode n in elementos) yield return new KeyValuePair<string, JSONNode>(string.Empty, n);
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class JSONString : JSONNode
    {
        readonly string valor;
        public JSONString(string valor) { this.valor = valor; }
        public override string Value => valor;
    }

    // Un número o un booleano: se guarda su texto tal como venía.
    public class JSONNumber : JSONNode
    {
        readonly string texto;
        public JSONNumber(string texto) { this.texto = texto; }
        public override string Value => texto;
    }

    public class JSONNull : JSONNode
    {
        internal static readonly JSONNull Nulo = new JSONNull();
        public override string Value => "null";
        public override bool IsNull => true;
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            int i = 0;
            return Leer(aJSON, ref i);
        }

        static JSONNode Leer(string s, ref int i)
        {
            Saltar(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON incompleto");
            char c = s[i];
            if (c == '{')
            {
                var obj = new JSONObject();
                i++;
                Saltar(s, ref i);
                if (s[i] == '}') { i++; return obj; }
                while (true)
                {
                    Saltar(s, ref i);
                    string clave = LeerTexto(s, ref i);
                    Saltar(s, ref i);
                    Esperar(s, ref i, ':');
                    obj.Agregar(clave, Leer(s, ref i));
                    Saltar(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    Esperar(s, ref i, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                var arr = new JSONArray();
                i++;
                Saltar(s, ref i);
                if (s[i] == ']') { i++; return arr; }
                while (true)
                {
                    arr.elementos.Add(Leer(s, ref i));
                    Saltar(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    Esperar(s, ref i, ']');
                    return arr;
                }
            }
            if (c == '"') return new JSONString(LeerTexto(s, ref i));
            int inicio = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
            string literal = s.Substring(inicio, i - inicio);
            if (literal == "null") return JSONNull.Nulo;
            if (literal == "true" || literal == "false" || double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                return new JSONNumber(literal);
            throw new FormatException("Valor JSON inválido: " + literal);
        }

        static string LeerTexto(string s, ref int i)
        {
            Esperar(s, ref i, '"');
            var sb = new StringBuilder();
            while (s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\') { sb.Append(c); continue; }
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; break;
                    default: sb.Append(e); break;
                }
            }
            i++;
            return sb.ToString();
        }

        static void Saltar(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        static void Esperar(string s, ref int i, char c)
        {
            if (i >= s.Length || s[i] != c) throw new FormatException($"Se esperaba '{c}' en la posición {i}");
            i++;
        }
    }
}
