namespace umbraco { public class Placeholder {} }
