/*
 * Reads and writes local save data as a single string.
 */
using System;

public interface ILocalSaveProvider
{
	String ReadData();

	void WriteData( String data );
}
