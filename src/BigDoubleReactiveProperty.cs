/*
 * A non-generic, serializable ReactiveProperty holding a BigDouble value.
 */
using System;
using Big;
using UniRx;

[Serializable]
public class BigDoubleReactiveProperty : ReactiveProperty<BigDouble>
{
    public BigDoubleReactiveProperty(BigDouble initialValue) : base(initialValue)
    {
    }
}
