/*
 * Settable device properties: description, model, manufacturer, firmware, serial number, MAC and
 * IP address, port kept as a string, login, password, type, location, and enabled and online
 * flags.
 */
using System;
public interface IDeviceInfo
{
	string Description
	{
		get;
		set;
	}
	string Model
	{
		get;
		set;
	}
	bool IsEnabled
	{
		get;
		set;
	}
	bool IsOnline
	{
		get;
		set;
	}
	string Manufacturer
	{
		get;
		set;
	}
	string FirmwareVersion
	{
		get;
		set;
	}
	string SerialNumber
	{
		get;
		set;
	}
	string MacAddress
	{
		get;
		set;
	}
	string IpAddress
	{
		get;
		set;
	}
	string Login
	{
		get;
		set;
	}
	string Password
	{
		get;
		set;
	}
	string PortNumber
	{
		get;
		set;
	}
	string Type
	{
		get;
		set;
	}
	string Location
	{
		get;
		set;
	}
}
