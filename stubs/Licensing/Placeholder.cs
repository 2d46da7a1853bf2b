namespace PackageGarden.Licensing { public class Placeholder {} }
