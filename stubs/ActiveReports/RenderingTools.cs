// STAND-IN: the report engine's rendering tools that the page-image export (GrapeCity.ActiveReports.Export.Image) calls: a small
// rule validator and a stream wrapper that ignores disposal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// <summary>
    /// Rules over an object's values; ValidateAndTrow throws an ArgumentException holding the
    /// messages of every broken rule.
    /// </summary>
    public abstract class ValidatorBase<T>
    {
        private readonly List<Func<T, string>> _rules = new List<Func<T, string>>();

        protected RuleBuilder<T, TProperty> RuleFor<TProperty>(Func<T, TProperty> property) where TProperty : IComparable<TProperty>
        {
            return new RuleBuilder<T, TProperty>(property, _rules);
        }

        public void ValidateAndTrow(T instance)
        {
            var errors = _rules.Select(rule => rule(instance)).Where(error => error != null).ToList();
            if (errors.Count > 0)
                throw new ArgumentException(string.Join(Environment.NewLine, errors));
        }
    }

    /// <summary>
    /// Adds comparison rules for one value; each returns the builder for the next rule.
    /// </summary>
    public sealed class RuleBuilder<T, TProperty> where TProperty : IComparable<TProperty>
    {
        private readonly Func<T, TProperty> _property;
        private readonly List<Func<T, string>> _rules;

        internal RuleBuilder(Func<T, TProperty> property, List<Func<T, string>> rules)
        {
            _property = property;
            _rules = rules;
        }

        public RuleBuilder<T, TProperty> GreaterThan(TProperty limit, string message)
        {
            return Add(compared => compared > 0, limit, message);
        }

        public RuleBuilder<T, TProperty> GreaterThanOrEqualTo(TProperty limit, string message)
        {
            return Add(compared => compared >= 0, limit, message);
        }

        public RuleBuilder<T, TProperty> LessThanOrEqualTo(TProperty limit, string message)
        {
            return Add(compared => compared <= 0, limit, message);
        }

        private RuleBuilder<T, TProperty> Add(Func<int, bool> holds, TProperty limit, string message)
        {
            _rules.Add(instance => holds(_property(instance).CompareTo(limit)) ? null : message);
            return this;
        }
    }

    public static class StreamExtensions
    {
        /// <summary>
        /// Wraps a stream so that disposing the wrapper leaves the stream open.
        /// </summary>
        public static Stream MakeUndisposable(this Stream stream)
        {
            return new UndisposableStream(stream);
        }

        private sealed class UndisposableStream : Stream
        {
            private readonly Stream _inner;

            public UndisposableStream(Stream inner)
            {
                _inner = inner;
            }

            public override bool CanRead => _inner.CanRead;
            public override bool CanSeek => _inner.CanSeek;
            public override bool CanWrite => _inner.CanWrite;
            public override long Length => _inner.Length;

            public override long Position
            {
                get => _inner.Position;
                set => _inner.Position = value;
            }

            public override void Flush() => _inner.Flush();
            public override int Read(byte[] buffer, int offset, int count) => _inner.Read(buffer, offset, count);
            public override long Seek(long offset, SeekOrigin origin) => _inner.Seek(offset, origin);
            public override void SetLength(long value) => _inner.SetLength(value);
            public override void Write(byte[] buffer, int offset, int count) => _inner.Write(buffer, offset, count);

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    _inner.Flush();
            }
        }
    }
}
