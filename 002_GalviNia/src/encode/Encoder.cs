/*
 * Forms the tree that encoding walks: each node carries the Property it handles and a list of
 * child nodes. executeProcess visits the children depth-first in list order, and each child runs
 * its own process. The nested IterateMaskEncoder walks the set bits of a mask from the lowest
 * upward and hands each one to processBit.
 */
using GalviNia.logger;
using GalviNia.utility;
using System;
using System.Collections.Generic;

namespace GalviNia.encode
{
    public abstract partial class Encoder
    {
        private IList<Encoder> listChildren;
        private Property property;

        protected Encoder()
        {
            listChildren = new List<Encoder>();
        }

        /// <summary>
        /// True only when there is exactly one child and that child's property is primitive, which
        /// is the shape EncodingFactory builds for a type that is itself primitive.
        /// </summary>
        protected internal virtual bool ChildPrimitive
        {
            get
            {
                if (listChildren == null || listChildren.Count == 0)
                {
                    return false;
                }
                if (listChildren.Count != 1)
                {
                    return false;
                }
                Property child = listChildren[0].Property;
                return child != null && child.PrimitiveType;
            }
        }

        public virtual IList<Encoder> ListChildren
        {
            get
            {
                return listChildren;
            }
            set
            {
                this.listChildren = value;
            }
        }

        public virtual Property Property
        {
            get
            {
                return property;
            }
            set
            {
                this.property = value;
            }
        }

        /// <summary>
        /// Null means there is no nested class; an encoder that returns a type gets its child list
        /// built from that type.
        /// </summary>
        public virtual Type DefinitionClass
        {
            get { return null; }
        }

        /// <summary>
        /// A leaf does nothing here; otherwise the children run in list order with the same factory
        /// and context.
        /// </summary>
        protected internal virtual void executeProcess(EncodingFactory factory, BaseContext context)
        {
            if (listChildren == null || listChildren.Count == 0)
            {
                return;
            }
            IEnumerator<Encoder> encoders = listChildren.GetEnumerator();
            while (encoders.MoveNext())
            {
                Encoder encoder = encoders.Current;
                encoder.executeProcess(factory, context);
            }
        }

        public abstract class IterateMaskEncoder
        {
            private readonly Encoder outerInstance;

            internal BaseContext context;
            /// <summary>
            /// Bits still to process. execute shifts this field right as it goes, so the mask is
            /// used up and a second execute call does nothing.
            /// </summary>
            internal long dataMask;
            internal bool exception;
            internal EncodingFactory factory;
            internal Type invoker;

            public virtual Logger Logger
            {
                get
                {
                    return context.Logger;
                }
            }

            public virtual EncodingFactory Factory
            {
                get
                {
                    return factory;
                }
            }

            public virtual BaseContext Context
            {
                get
                {
                    return context;
                }
            }

            public virtual Type Invoker
            {
                get
                {
                    return invoker;
                }
            }

            public virtual bool Exception
            {
                get
                {
                    return exception;
                }
            }

            protected internal abstract bool processBit(int index, long mask);

            protected IterateMaskEncoder(Encoder outerInstance, long mask, bool exception, Type invoker, EncodingFactory factory, BaseContext context)
            {
                this.outerInstance = outerInstance;
                this.exception = exception;
                this.dataMask = mask;
                this.invoker = invoker;
                this.context = context;
                this.factory = factory;
            }

            /// <summary>
            /// Example: dataMask 10 (binary 1010) calls processBit(1, 2), then processBit(3, 8). A
            /// true result from processBit stops the walk early.
            /// </summary>
            public virtual void execute()
            {
                int index = 0;
                while (dataMask != 0)
                {
                    long mask = (long) Math.Pow(2, index);
                    if ((dataMask & 0x01) != 0)
                    {
                        if (processBit(index, mask))
                        {
                            break;
                        }
                    }
                    // The shift goes through ulong so that zeros come in from the left; with a
                    // signed shift, a negative mask would never reach 0.
                    dataMask = (long) ((ulong) dataMask >> 1);
                    ++index;
                }
            }
        }
    }
}
