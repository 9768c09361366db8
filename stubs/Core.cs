// Stand-in for the platform's enum converter: the plain framework EnumConverter.
using System;
using System.ComponentModel;

namespace NinjaTrader.Core
{
	public class CoreEnumConverter : EnumConverter
	{
		public CoreEnumConverter(Type type) : base(type) { }
	}
}
