/*
 * Stand-in for xTags.dll, the IDE's native tag library, which can't be had here.
 * It exports only BuildTagWorkspace: it reads the workspace (.zwi) and each project (.zpi) that
 * xNetBuilderWorkspace.Dump writes, and hands the tagging of the project's files to
 * universal-ctags, writing one tag file per project, <name>.tags, into its TagDatabaseDir.
 * Returns 0 when the tag files are written; 1 when the workspace or a project can't be read,
 * 2 when a project lists no file, 3 when ctags fails.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

static void to_slashes(char *p)
{
	for (; *p; p++)
		if (*p == '\\')
			*p = '/';
}

/* Reads a whole file, with Windows separators turned into '/'; NULL when it can't be read. */
static char *read_file(const char *path)
{
	FILE *f = fopen(path, "rb");
	char *text;
	long size;

	if (f == NULL)
		return NULL;
	fseek(f, 0, SEEK_END);
	size = ftell(f);
	rewind(f);
	text = malloc(size + 1);
	text[fread(text, 1, size, f)] = '\0';
	fclose(f);
	to_slashes(text);
	return text;
}

/* Returns a copy of the text between open and close after *from, and moves *from past it. */
static char *next_element(char **from, const char *open, const char *close)
{
	char *start = strstr(*from, open), *end;

	if (start == NULL || (end = strstr(start += strlen(open), close)) == NULL)
		return NULL;
	*from = end + strlen(close);
	return strndup(start, end - start);
}

/* The folder part of path, with its trailing '/', or "" for a bare name. */
static char *folder_of(const char *path)
{
	const char *slash = strrchr(path, '/');

	return strndup(path, slash ? slash - path + 1 : 0);
}

static int run_ctags(char **argv)
{
	int status;
	pid_t pid = fork();

	if (pid == 0)
	{
		execvp(argv[0], argv);
		_exit(127);
	}
	if (pid < 0 || waitpid(pid, &status, 0) < 0)
		return -1;
	return WIFEXITED(status) ? WEXITSTATUS(status) : -1;
}

static int build_project(const char *name, const char *projectPath, int sCaseSensitive)
{
	char *text = read_file(projectPath), *from = text, *dir, *tagDir, *file;
	char **argv;
	int count = 0, result;

	if (text == NULL)
		return 1;
	dir = folder_of(projectPath);
	argv = malloc((strlen(text) / 13 + 5) * sizeof(char *));	/* "<File></File>" is 13 chars */
	argv[count++] = "ctags";
	argv[count++] = sCaseSensitive ? "--sort=yes" : "--sort=foldcase";
	argv[count++] = "-f";
	tagDir = next_element(&from, "<TagDatabaseDir>", "</TagDatabaseDir>");
	asprintf(&argv[count++], "%s%s/%s.tags", dir, tagDir ? tagDir : ".", name);
	while ((file = next_element(&from, "<File>", "</File>")) != NULL)
	{
		asprintf(&argv[count++], "%s%s", dir, file);
		free(file);
	}
	argv[count] = NULL;

	result = count == 4 ? 2 : run_ctags(argv) == 0 ? 0 : 3;
	while (count > 3)
		free(argv[--count]);
	free(argv); free(tagDir); free(dir); free(text);
	return result;
}

int BuildTagWorkspace(void *hwnd, const char *szFileName, int sCaseSensitive)
{
	char *path = strdup(szFileName), *text, *from, *dir, *name, *project, *projectPath;
	int result = 1;

	(void)hwnd;
	to_slashes(path);
	text = read_file(path);
	if (text != NULL)
	{
		dir = folder_of(path);
		from = text;
		while ((name = next_element(&from, "<Project name=\"", "\"")) != NULL &&
			   (project = next_element(&from, ">", "</Project>")) != NULL)
		{
			asprintf(&projectPath, "%s%s", dir, project);
			result = build_project(name, projectPath, sCaseSensitive);
			free(projectPath); free(project); free(name);
			if (result != 0)
				break;
		}
		free(dir);
		free(text);
	}
	free(path);
	return result;
}
