// Stands in for the phone: starts the Fruit or Plants app as Android does (its MainApplication,
// then MainActivity.OnStart with the start link as the intent's data), opens its window and hands
// the screen to the typed commands.
// Usage: FarmManagement.Device fruit|plants [--link "dbname=x&disableSync=1"]
using FarmManagement.Device;

if (args.Length == 0 || !Phone.Apps.ContainsKey(args[0]))
{
    Console.WriteLine("usage: FarmManagement.Device fruit|plants [--link \"dbname=x&disableSync=1\"]");
    return 2;
}
var link = args.SkipWhile(a => a != "--link").Skip(1).FirstOrDefault();

var phone = Phone.Start(args[0], link);
phone.Watch();
return phone.Run(Console.In);
