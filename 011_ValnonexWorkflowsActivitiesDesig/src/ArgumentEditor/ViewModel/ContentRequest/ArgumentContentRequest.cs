/*
 * Pairs a content request with an editor-argument object of any type, and offers static factory
 * methods that build such requests. Callers read the arguments back through EditorArguments, which
 * throws rather than return null.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest
{
    public class ArgumentContentRequest<K, T> : ContentRequestBase<T>
    {
        /// <summary>
        /// Set once by either constructor and never changed; a null value is accepted here and only
        /// checked on read.
        /// </summary>
        private readonly K _editorArguments;

        public ArgumentContentRequest(K editorArguments, bool isResultValueArray, bool isReadOnly = false) : base(isResultValueArray, isReadOnly)
        {
            this._editorArguments = editorArguments;
        }

        public ArgumentContentRequest(IList<T> content, K editorArguments, bool isResultValueArray, bool isReadOnly = false) : base(content, isResultValueArray, isReadOnly)
        {
            this._editorArguments = editorArguments;
        }

        public K EditorArguments
        {
            get
            {
                // A null argument object fails on first read, not at construction; for a
                // value-type K this comparison is always false.
                if (this._editorArguments == null)
                    throw new ArgumentNullException("EditorArguments");
                return this._editorArguments;
            }
        }
    }

    static class ContentRequestHelper
    {
        public static ArgumentContentRequest<TArgs, TValue> CreateArgumentContentRequest<TArgs, TValue>(TArgs arguments, bool isArray, bool isreadOnly, IList<TValue> content = null)
        {
            // Content defaults to null, yet still goes through the content-taking constructor,
            // whose parameter order differs from this method's.
            return new ArgumentContentRequest<TArgs, TValue>(content, arguments, isArray, isreadOnly);
        }

        public static ModelItemArgumentContentRequest<TArgs, TValue> CreateModelItemArgumentContentRequest<TArgs, TValue>(System.Activities.Presentation.Model.ModelItem activityModelItem, TArgs arguments, bool isArray, bool isreadOnly, IList<TValue> content = null)
        {
            // The model item is passed fourth, after isArray, following the constructor's order
            // rather than this method's.
            return new ModelItemArgumentContentRequest<TArgs, TValue>(content, arguments, isArray, activityModelItem, isreadOnly);
        }
    }
}
