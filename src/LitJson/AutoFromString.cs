/*
 * Fills objects from one delimited string: a Separator subclass chosen by type argument picks the
 * split character, and each token is converted by the target type's public static Parse(string),
 * found by reflection. AutoFromString assigns tokens to the object's own public fields by
 * position, while JsonList parses every non-empty token into a growing list. Parse wrappers and
 * separator instances are cached in static dictionaries keyed by type, so each type is reflected
 * on or instantiated once after its first successful lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LitJson
{
	internal class ParseFunctions
	{
		public class ParseMethodWarpperBase
		{

			public virtual object func(string input)
			{
				return null;
			}
		}

		private class ParseMethodWarpper<T> : ParseMethodWarpperBase
		{
			public delegate T DelegateParseFunc(string input);

			private DelegateParseFunc _func;

			public ParseMethodWarpper(MethodInfo minfo)
			{
				// A null target binds the static Parse method as an open call, so the delegate
				// needs no instance.
				_func = (DelegateParseFunc)Delegate.CreateDelegate(typeof(DelegateParseFunc), null, minfo);
			}

			public override object func(string input)
			{
				return _func(input);
			}
		}

		private static Dictionary<Type, ParseMethodWarpperBase> ParseMethods = new Dictionary<Type, ParseMethodWarpperBase>();

		public static ParseMethodWarpperBase GetFunction(Type t)
		{
			ParseMethodWarpperBase result;
			// Only successful lookups are stored, so a type without Parse(string) is searched
			// again on every call and keeps returning null.
			if (!ParseMethods.TryGetValue(t, out result))
			{
				MethodInfo method = t.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public, null, new Type[1] { typeof(string) }, null);
				if (method != null)
				{
					// The generic wrapper is closed over the field or element type, which lets
					// func box the typed Parse result as object.
					result = (ParseMethodWarpperBase)Activator.CreateInstance(typeof(ParseMethodWarpper<>).MakeGenericType(t), method);
					if (result != null)
					{
						ParseMethods.Add(t, result);
					}
				}
			}
			return result;
		}
	}

	public class Separator
	{
		public class VerticalBar : Separator
		{
			public override char Get(string s)
			{
				return '|';
			}
		}

		public class Ampersand : Separator
		{
			public override char Get(string s)
			{
				return '&';
			}
		}

		public class Semicolon : Separator
		{
			public override char Get(string s)
			{
				return ';';
			}
		}

		public class Auto : Separator
		{

			// 添加静态字段保存字符数组，只初始化一次，避免反复分配内存
			static readonly char[] sl = new char[] { '|', '&', ';' };

			public Auto() { }

			public override char Get(string s)
			{
				char[] lc = s.ToCharArray();
				// Candidates are tried from last to first, so ';' beats '&', which beats '|'; for
				// "a|b;c" the result is ';', and a string with none of them falls back to '|'.
				for (int i = sl.Length - 1; i >= 0; --i)
				{
					char c = Auto.sl[i];
					for (int j = 0; j < lc.Length; ++j)
					{
						if (c == lc[j])
						{
							return c;
						}
					}
				}
				return sl[0];
			}
		}
		public virtual char Get(string s)
		{
			return '\0';
		}
	}
	internal class SeparatorFinder
	{
		private static Dictionary<Type, Separator> separatorlist = new Dictionary<Type, Separator>();

		private static Separator GetSeparator(Type t)
		{
			if (!separatorlist.TryGetValue(t, out Separator value))
			{
				try
				{
					// Any type that cannot be created without arguments, or is not a Separator,
					// ends up as null here.
					value = Activator.CreateInstance(t) as Separator;
					if (value != null)
					{
						separatorlist.Add(t, value);
					}
				}
				catch
				{
					return null;
				}
			}

			return value;
		}

		public static char Get(Type t, string s)
		{
			Separator separator = GetSeparator(t);
			if (separator == null)
			{
				// Raised both when the type is not a Separator and when it cannot be instantiated.
				throw new Exception(string.Format("You are using a wrong separator class '{0}'. A separator class must base on class '{1}'.", t.ToString(), typeof(Separator).ToString()));
			}

			return separator.Get(s);
		}
	}
	public class ConvertFromString
	{
		public virtual bool OnReadString(string str)
		{
			return false;
		}
	}

	/// <summary>
	/// The type parameter named Separator hides the Separator class, so typeof(Separator) below
	/// means the type argument.
	/// </summary>
	public class AutoFromString<Separator> : ConvertFromString
	{
		public override bool OnReadString(string str)
		{
			// 继承于此类的GameEditor.JsonBase类，需要用反射实现
			FieldInfo[] fileds = this.GetType().GetFields();
			if (fileds == null) { return false; }
			// Token i goes to field i in the order GetFields returns them; for int and string
			// fields, "5|abc" sets 5 and "abc".
			string[] spliter = str.Split(SeparatorFinder.Get(typeof(Separator), str));

			// Extra tokens are ignored, but fewer tokens than fields fail the whole read.
			if (spliter.Length < fileds.Length) { return false; }

			for (int i = 0; i < fileds.Length; i++)
			{
				ParseFunctions.ParseMethodWarpperBase pfunc = null;
				bool bIsNotStr = fileds[i].FieldType != typeof(string);
				if (bIsNotStr)
				{
					pfunc = ParseFunctions.GetFunction(fileds[i].FieldType);
					// Fields set before a failing field keep their new values when false is
					// returned.
					if (pfunc == null) { return false; }
				}
				try
				{
					object obj;
					if (bIsNotStr)
						obj = pfunc.func(spliter[i]);
					else
						obj = spliter[i];

					fileds[i].SetValue(this, obj);
				}
				catch { return false; }
			}
			return true;
		}
	}

	public class JsonList<T, Separator> : ConvertFromString
	{
		private List<T> memlist = new List<T>();

		private ParseFunctions.ParseMethodWarpperBase _parsefunc = null;

		private ParseFunctions.ParseMethodWarpperBase parsefunc
		{
			get
			{
				if (_parsefunc == null)
				{
					Type tp = typeof(T);
					_parsefunc = ParseFunctions.GetFunction(tp);
				}
				return _parsefunc;
			}
		}

		/// <summary>
		/// Items are appended to memlist, so calling this twice on one instance joins both inputs.
		/// </summary>
		public override bool OnReadString(string str)
		{
			if (str == null) { return false; }
			try
			{
				string[] spliter = str.Split(SeparatorFinder.Get(typeof(Separator), str));
				for (int i = 0; i < spliter.Length; i++)
				{
					// Empty tokens are skipped, so "1;;2" with Semicolon yields [1, 2].
					if (!string.IsNullOrEmpty(spliter[i]))
					{
						T tobj;
						if (typeof(T) == typeof(string))
							tobj = (T)(object)spliter[i];
						else
							tobj = (T)parsefunc.func(spliter[i]);
						memlist.Add(tobj);
					}
				}
			}
			catch { return false; }
			return true;
		}

		private List<T> GetList()
		{
			return memlist;
		}

		public static implicit operator List<T>(JsonList<T, Separator> c)
		{
			// Returns the internal list itself, so later reads into this JsonList show up in the
			// converted list.
			return c.memlist;
		}
	}
}
