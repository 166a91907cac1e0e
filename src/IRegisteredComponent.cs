/*
 * Reports the System.Type of the base class a component is registered under.
 */
using System;

public interface IRegisteredComponent
{
	Type GetRegisteredComponentBaseClassType();
}
