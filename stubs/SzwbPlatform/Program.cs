// Stand-in for the city works bureau's open platform: starts it on the addresses given by --urls.
SzwbPlatform.Platform.Create(args).Run();
