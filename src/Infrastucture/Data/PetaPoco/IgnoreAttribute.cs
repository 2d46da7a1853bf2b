using System;

namespace NewsletterStudio.Infrastucture.Data.PetaPoco
{
    /// <summary>
    /// Marks a property that is not a column, so Insert and Update leave it out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }
}
