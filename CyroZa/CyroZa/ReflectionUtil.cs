/*
 * Creates a new TOut and copies each of its public fields from the same-named public field on the
 * input's runtime type, skipping names the input lacks.
 */
using System;
using System.Reflection;

namespace CyroZa
{
    public class ReflectionUtil
    {
        public static TOut Clone<TIn, TOut>(TIn input)
        {
            TOut result = Activator.CreateInstance<TOut>();
            Type tt = input.GetType();
            FieldInfo[] out_fields = result.GetType().GetFields();
            for (int i = 0; i < out_fields.Length; ++i)
            {
                FieldInfo fi = out_fields[i];
                FieldInfo in_fi = tt.GetField(fi.Name);
                if (in_fi != null)
                {
                    // Values are assigned as they are, so reference-type fields end up shared
                    // between input and result. A value whose type doesn't fit the target field
                    // makes SetValue throw.
                    fi.SetValue(result, in_fi.GetValue(input));
                }
            }
            return result;
        }
    }
}
